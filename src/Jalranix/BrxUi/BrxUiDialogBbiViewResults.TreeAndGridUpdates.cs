/*
 * Keeps the view-results dialog's category tree, results grid, element counters, filter boxes,
 * context menu and material-totals grid in step with the tree selection. updateTreeItems rebuilds
 * the tree from the building data, with one root per level, discipline or document and category
 * nodes beneath it. Selecting nodes leads to updateDialogAfterTreeSelection, which gathers the
 * selected nodes' elements into the shared mSelectedTreeData and keeps only the highlight methods
 * that all of them offer. getCurrentQuantityDataArrayFromTree hands that collection to the
 * counters, controls, menu and grid refresh. saveBackupQntData and restoreBackupQntData share
 * mQntDataBackup and mQntCurrentEditedData, so a restore needs a save before it.
 */
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
	public partial class BrxUiDialogBbiViewResults : BrxUiDialog, BrxIDataPropertiesEditor
	{
		/// <summary>
		/// Writes the valid, invalid and overridden element counts for the tree selection into the
		/// three labels and sets the grid's empty message. The counts are built in one of four
		/// ways. With several nodes selected, it counts the collected selection. For a project
		/// root, it adds up every result category. For a plain category or type node, it counts the
		/// selection. For a group (walls, ceilings, roofs, foundation slabs), it adds up the
		/// group's sub-categories. The counters start at zero and build up through ref across the
		/// calls.
		/// </summary>
		protected void updateElementCount()
		{
			BrxUiBuildingBookCategoryTreeData treeData = null;
			int cntValid = 0;
			int cntInvalid = 0;
			int cntOverriden = 0;
			// Multi-select is true here, so a multiple selection still returns the collected data
			// instead of null.
			BrxArray dataArray = getCurrentQuantityDataArrayFromTree(bMultiSelect: true);
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			// Every branch needs messages from this manager; without it the method returns early
			// and the labels keep their previous values.
			if (resourceManager == null)
			{
				return;
			}
			bool bUseLevel = false;
			// Only the first two entries of the tree filter box set bUseLevel; it is passed on to
			// the counting together with the root's name.
			if (mCmbTreeFilter.SelectedIndex == 0 || mCmbTreeFilter.SelectedIndex == 1)
			{
				bUseLevel = true;
			}
			// Makes sure a node is selected before its Tag is read below, falling back to the
			// first root.
			if (mTreeCategory.SelectedNode == null && mTreeCategory.Nodes.Count > 0)
			{
				mTreeCategory.SelectedNode = mTreeCategory.Nodes[0];
			}
			TreeNode treeCategorySelectedNode = getTreeCategorySelectedNode(true);
			string levelNameFromTree = getLevelNameFromTree(treeCategorySelectedNode);
			treeData = mTreeCategory.SelectedNode.Tag as BrxUiBuildingBookCategoryTreeData;
			if (mTreeCategory.SelectedNodes != null && mTreeCategory.SelectedNodes.size() > 1)
			{
				// With a multiple selection, the empty message is only replaced when the current
				// category is categAll_Result; otherwise the previous message stays.
				if (mCurrentFilterCategory == EFilterCategory.categAll_Result)
				{
					mGridBbi.MessageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForMultiSelection");
				}
				getDataArrayElementCount(dataArray, mCurrentFilterCategory, bUseLevel, levelNameFromTree, ref cntValid, ref cntInvalid, ref cntOverriden);
			}
			else if (treeData.FilterCategory == EFilterCategory.kProject)
			{
				BrxIntArray filterCategories = null;
				BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref filterCategories);
				// If the category list cannot be obtained, the method returns without touching the
				// labels.
				if (filterCategories == null)
				{
					return;
				}
				int count = filterCategories.Count;
				for (int i = 0; i < count; ++i)
				{
					EFilterCategory filterCatType = (EFilterCategory)filterCategories[i];
					// Categories 24 to 30, the openings by kind, are skipped in the project total
					// (kOpenings counts them all).
					if ((int)filterCatType >= 24 && (int)filterCatType <= 30)
					{
						continue;
					}
					// Each category's complete data array replaces dataArray, and its counts add
					// to the running totals.
					dataArray = getDataArray(filterCatType);
					if (dataArray != null)
					{
						getDataArrayElementCount(dataArray, filterCatType, bUseLevel, levelNameFromTree, ref cntValid, ref cntInvalid, ref cntOverriden);
					}
				}
				mGridBbi.MessageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForProject");
			}
			else if (treeData.FilterCategory != EFilterCategory.kWalls && treeData.FilterCategory != EFilterCategory.kCeilings_Result && treeData.FilterCategory != EFilterCategory.kRoofs_Result && treeData.FilterCategory != EFilterCategory.kFoundation_Slabs)
			{
				getDataArrayElementCount(dataArray, mCurrentFilterCategory, bUseLevel, levelNameFromTree, ref cntValid, ref cntInvalid, ref cntOverriden);
			}
			else
			{
				// The message is chosen first but is only assigned after the counting, and only if
				// the sub-category list is found.
				string messageWhenEmpty = null;
				switch (treeData.FilterCategory)
				{
				case EFilterCategory.kWalls:
					messageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForWalls");
					break;
				case EFilterCategory.kCeilings_Result:
					messageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForCeilings");
					break;
				case EFilterCategory.kRoofs_Result:
					messageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForRoofs");
					break;
				case EFilterCategory.kFoundation_Slabs:
					messageWhenEmpty = resourceManager.getString("ViewResults_CalcQuantities_NoEntryInGridForStructuralFoundations");
					break;
				}
				BrxIntArray filterCategories = null;
				// Lists the group's sub-categories, for example the wall kinds under walls, so
				// that each one's data can be counted.
				BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(treeData.FilterCategory, ref filterCategories);
				if (filterCategories == null)
				{
					return;
				}
				int count = filterCategories.Count;
				for (int i = 0; i < count; ++i)
				{
					EFilterCategory filterCategory = (EFilterCategory)filterCategories[i];
					dataArray = getDataArray(filterCategory);
					if (dataArray != null)
					{
						getDataArrayElementCount(dataArray, filterCategory, bUseLevel, levelNameFromTree, ref cntValid, ref cntInvalid, ref cntOverriden);
					}
				}
				mGridBbi.MessageWhenEmpty = messageWhenEmpty;
			}
			lblComputedCount.Text = cntValid.ToString();
			lblInvalidPartCount.Text = cntInvalid.ToString();
			// Any invalid element turns both the number and its caption red; zero puts both back
			// to the system text colour.
			if (cntInvalid > 0)
			{
				lblInvalidPartCount.ForeColor = Color.Red;
				lblInvalidPartText.ForeColor = Color.Red;
			}
			else
			{
				lblInvalidPartCount.ForeColor = SystemColors.ControlText;
				lblInvalidPartText.ForeColor = SystemColors.ControlText;
			}
			lblHaveOverridesCount.Text = cntOverriden.ToString();
			// An empty grid is repainted so that the empty message set above is drawn.
			if (mGridBbi.RowCount <= 0)
			{
				mGridBbi.Invalidate();
			}
		}

		/// <summary>
		/// Adds the counts of one data array to the caller's counters, reading the grid's columns
		/// through a properties context. It returns without changing the counters when the array or
		/// the grid is null.
		/// </summary>
		protected void getDataArrayElementCount(BrxArray dataArray, EFilterCategory filterCategory, [MarshalAs(UnmanagedType.U1)] bool bUseLevel, string sLevelName, ref int cntValid, ref int cntInvalid, ref int cntOverriden)
		{
			if (dataArray == null || mGridBbi == null)
			{
				return;
			}
			// The using block disposes the context as soon as the counting is done.
			using (BrxPropertiesContext context = new BrxPropertiesContext(mGridBbi.getPropertyArrayArray()))
			{
				bool bIncludePartInfo = true;
				EFilterCategory currentFilterCategory = mCurrentFilterCategory;
				// Part information is left out when the dialog's current category is the project
				// or walls, or when the grid has no rows. The test reads mCurrentFilterCategory
				// and not the filterCategory argument.
				if (currentFilterCategory == EFilterCategory.kProject || currentFilterCategory == EFilterCategory.kWalls || mGridBbi.RowCount <= 0)
				{
					bIncludePartInfo = false;
				}
				BrxQuantityData.getDataArrayElementCount(dataArray, context, bUseLevel, sLevelName, bIncludePartInfo, ref cntValid, ref cntInvalid, ref cntOverriden);
			}
		}

		/// <summary>
		/// Updates the buttons and context menu for the current selection. It refills both
		/// filter-field boxes from the grid's column names, with a leading "none" entry. It then
		/// resets the filter buttons and the tree buttons.
		/// </summary>
		protected void updateControls([MarshalAs(UnmanagedType.U1)] bool bEnableFilters)
		{
			// A multiple selection gives null here, so it counts as having no data.
			BrxArray dataArray = getCurrentQuantityDataArrayFromTree(bMultiSelect: false);
			bool hasData = true;
			if (dataArray == null || dataArray.size() <= 0)
			{
				hasData = false;
			}
			// The expand, collapse and go-to-element buttons follow the grid's Level being at
			// least 1. Go-to-host follows whether there is data instead.
			bool enabled = mGridBbi.Level >= 1;
			bool goToHostEnabled = hasData && mCurrentFilterCategory != EFilterCategory.kFoundationSlabLayers;
			mBtnExpandAll.Enabled = enabled;
			mBtnCollapseAll.Enabled = enabled;
			mBtnGoToElement.Enabled = enabled;
			mBtnGoToHost.Enabled = goToHostEnabled;
			updateContextMenuItems();
			mGridBbi.setTopLeftHeaderCellButtonEnabled(hasData);
			BrxPropertyArrayArray propertyArrayArray = mGridBbi.getPropertyArrayArray();
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (resourceManager != null)
			{
				// The names array is disposed at the end of the block, after the combo boxes have
				// copied its strings.
				using (BrxArray propertyNames = new BrxArray())
				{
					cmbFilterField.clear();
					cmbFilterField2.clear();
					BrxArray names = propertyNames;
					propertyArrayArray.getPropertyNames("", ref names);
					switch (mCurrentFilterCategory)
					{
					// For layer and subcomponent categories, the family, type and family-and-type
					// names are removed from the choice of filter fields.
					case EFilterCategory.kBasicWallLayers:
					case EFilterCategory.kBasicRoofLayers:
					case EFilterCategory.kFloorLayers:
					case EFilterCategory.kCeilingLayers:
					case EFilterCategory.kRoofSoffitLayers:
					case EFilterCategory.kFoundationSubcomponent:
					case EFilterCategory.kFoundationSlabLayers:
						propertyNames.remove(resourceManager.getString("FieldFamily"));
						propertyNames.remove(resourceManager.getString("FieldType"));
						propertyNames.remove(resourceManager.getString("FieldFamilyAndType"));
						break;
					}
					// The "none" entry is added first, so index 0, which is selected below, always
					// means no filter field.
					string value = resourceManager.getString("Filter_Category_None");
					cmbFilterField.Items.Add(value);
					cmbFilterField2.Items.Add(value);
					int count = propertyNames.size();
					for (int i = 0; i < count; ++i)
					{
						// Entries that are not strings are skipped, so both boxes get the same
						// list.
						string text = propertyNames.getAt(i) as string;
						if (text != null)
						{
							cmbFilterField.Items.Add(text);
							cmbFilterField2.Items.Add(text);
						}
					}
					if (cmbFilterField.Items.Count > 0)
					{
						cmbFilterField.Enabled = true;
						cmbFilterOperator.Enabled = true;
						cmbFilterValue.Enabled = true;
						cmbFilterField.SelectedIndex = 0;
					}
					else
					{
						cmbFilterField.Enabled = false;
						cmbFilterOperator.Enabled = false;
						cmbFilterValue.Enabled = false;
					}
					if (cmbFilterField2.Items.Count > 0)
					{
						cmbFilterField2.SelectedIndex = 0;
					}
					// bEnableFilters has the last word on the first field box, overriding the
					// Enabled value set just above.
					if (bEnableFilters)
					{
						cmbFilterField.Enabled = true;
					}
					else
					{
						cmbFilterField.Enabled = false;
					}
					// Both filter buttons are disabled after the refill, whatever was set before.
					btnResetFilter.Enabled = false;
					btnFilter.Enabled = false;
					updateTreeControlStates();
					updateFilterButtonImage(8);
				}
			}
		}

		/// <summary>
		/// Enables the grid's context menu entries. Calculate, recalculate and set-constant follow
		/// the grid's Level being at least 1. Reset-overrides and the kInvalid entry follow whether
		/// a single selection has data. Create-variable also needs a category other than foundation
		/// slab layers.
		/// </summary>
		protected void updateContextMenuItems()
		{
			bool hasData = true;
			BrxArray currentQuantityDataArrayFromTree = getCurrentQuantityDataArrayFromTree(bMultiSelect: false);
			if (currentQuantityDataArrayFromTree == null || currentQuantityDataArrayFromTree.size() <= 0)
			{
				hasData = false;
			}
			bool isSubLevel = mGridBbi.Level >= 1;
			bool canCreateVariable = hasData && mCurrentFilterCategory != EFilterCategory.kFoundationSlabLayers;
			mGridBbi.enableMenuItem(MenuItems.kCalculateQuantity, isSubLevel);
			mGridBbi.enableMenuItem(MenuItems.kRecalculateQuantity, isSubLevel);
			mGridBbi.enableMenuItem(MenuItems.kResetAllOverrides, hasData);
			mGridBbi.enableMenuItem(MenuItems.kSetConstantValue, isSubLevel);
			mGridBbi.enableMenuItem(MenuItems.kCreateVariable, canCreateVariable);
			mGridBbi.enableMenuItem(MenuItems.kInvalid, hasData);
		}

		/// <summary>
		/// Takes a snapshot of the quantity data behind the grid's current row. For a layer or
		/// subcomponent row, mQntCurrentEditedData becomes a complete new copy of the row, and the
		/// snapshot is of its parent element. For a curtain mullion, curtain panel or basic ceiling
		/// row, the row itself is the edited data and the snapshot is of it. For rows of any other
		/// type, mQntDataBackup ends up null and kOk is still returned.
		/// </summary>
		protected ResultStatus saveBackupQntData()
		{
			BrxPropertyArrayArray propertyArrayArray = mGridBbi.getPropertyArrayArray();
			if (propertyArrayArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyArrayArray.CurrentData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// mQntCurrentEditedData is cleared before the type test, so rows of other types leave
			// it null.
			mQntCurrentEditedData = null;
			BrxQuantityData brxQuantityData = null;
			Type type = propertyArrayArray.CurrentData.GetType();
			if (type == typeof(BrxWallLayerData) || type == typeof(BrxFloorLayerData) || type == typeof(BrxCeilingLayerData) || type == typeof(BrxRoofLayerData) || type == typeof(BrxRoofSoffitLayerData) || type == typeof(BrxFoundationSlabLayerData) || type == typeof(BrxIsolatedFoundationSubcomponentData))
			{
				BrxQuantityData layerData = (object)propertyArrayArray.CurrentData as BrxQuantityData;
				if (layerData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				// The edited object is a new complete data object filled from the row, not the row
				// object itself.
				BrxQuantityData editedData = layerData.createNew(NewDataType.kNewCompleteData) as BrxQuantityData;
				mQntCurrentEditedData = editedData;
				if (editedData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				editedData.copyFrom(layerData, -1);
				BrxQuantityData parentData = layerData.ParentData as BrxQuantityData;
				if (parentData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				// The parent's snapshot is a new instance whose fields are created before copyFrom
				// fills them from the parent.
				brxQuantityData = parentData.createNew(NewDataType.kNewInstance) as BrxQuantityData;
				if (brxQuantityData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				brxQuantityData.createFields(201);
				brxQuantityData.copyFrom(parentData, -1);
			}
			else if (type == typeof(BrxCurtainMullionData) || type == typeof(BrxCurtainPanelData) || type == typeof(BrxBasicCeilingData))
			{
				BrxQuantityData currentData = (object)propertyArrayArray.CurrentData as BrxQuantityData;
				if (currentData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				mQntCurrentEditedData = currentData;
				brxQuantityData = currentData.createNew(NewDataType.kNewInstance) as BrxQuantityData;
				if (brxQuantityData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				brxQuantityData.createFields(201);
				brxQuantityData.copyFrom(currentData, -1);
			}
			mQntDataBackup = brxQuantityData;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Writes mQntDataBackup back and refreshes the grid and context menu. It returns
		/// kInvalidInput when there is no current row or no backup. A backup of an element type is
		/// copied into the parent of the edited layer or subcomponent. A mullion, panel or basic
		/// ceiling backup is copied into the edited object itself.
		/// </summary>
		protected ResultStatus restoreBackupQntData()
		{
			BrxPropertyArrayArray propertyArrayArray = mGridBbi.getPropertyArrayArray();
			if (propertyArrayArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (propertyArrayArray.CurrentData == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (mQntDataBackup == null)
			{
				return ResultStatus.kInvalidInput;
			}
			Type type = mQntDataBackup.GetType();
			Type editedType = mQntCurrentEditedData.GetType();
			// These type pairs mirror the layer branch of saveBackupQntData: an element-type
			// backup with a layer or subcomponent as the edited data. Any other pair restores
			// nothing, but the grid is still refreshed.
			if (type == typeof(BrxWallData) || type == typeof(BrxFloorData) || type == typeof(BrxCeilingData) || type == typeof(BrxRoofData) || type == typeof(BrxRoofSoffitData) || type == typeof(BrxFoundationSlabData) || type == typeof(BrxIsolatedFoundationData))
			{
				if (editedType == typeof(BrxWallLayerData) || editedType == typeof(BrxFloorLayerData) || editedType == typeof(BrxCeilingLayerData) || editedType == typeof(BrxRoofLayerData) || editedType == typeof(BrxRoofSoffitLayerData) || editedType == typeof(BrxFoundationSlabLayerData) || editedType == typeof(BrxIsolatedFoundationSubcomponentData))
				{
					BrxQuantityData editedData = mQntCurrentEditedData;
					if (editedData == null)
					{
						return ResultStatus.kInvalidInput;
					}
					BrxQuantityData parentData = editedData.ParentData as BrxQuantityData;
					if (parentData == null)
					{
						return ResultStatus.kInvalidInput;
					}
					parentData.copyFrom(mQntDataBackup, -1);
				}
			}
			else if (type == typeof(BrxCurtainMullionData) || type == typeof(BrxCurtainPanelData) || type == typeof(BrxBasicCeilingData))
			{
				BrxQuantityData editedData = mQntCurrentEditedData;
				if (editedData == null)
				{
					return ResultStatus.kInvalidInput;
				}
				editedData.copyFrom(mQntDataBackup, -1);
			}
			// With several tree nodes selected, this is null, so the data is restored but the grid
			// is not refreshed and kInvalidInput is returned.
			BrxArray dataArray = getCurrentQuantityDataArrayFromTree(bMultiSelect: false);
			if (dataArray == null)
			{
				return ResultStatus.kInvalidInput;
			}
			updateGridCtrl(dataArray);
			updateContextMenuItems();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns the building data's array for mCurrentFilterCategory. Foundation-parent and
		/// invalid categories give null, as does data that is not building data. The opening kinds,
		/// 24 up to 30, come from getOpeningsByCategory. Other categories are mapped to an element
		/// category, and kNone gives null.
		/// </summary>
		protected BrxArray getCurrentQuantityDataArray()
		{
			BrxArray result = null;
			EFilterCategory filterCategory = mCurrentFilterCategory;
			if (filterCategory == EFilterCategory.kFoundationParent || filterCategory == EFilterCategory.kInvalid)
			{
				return null;
			}
			BrxBuildingData buildingData = mData as BrxBuildingData;
			if (buildingData == null)
			{
				return null;
			}
			if ((int)filterCategory >= 24 && (int)filterCategory < 31)
			{
				result = getOpeningsByCategory(filterCategory);
			}
			else
			{
				EElementCategory eElementCategory = BrxBuildingbookFilterCategoryEnumHandleData.filterCategoryToElementCategory(filterCategory);
				result = ((EElementCategory.kNone != eElementCategory) ? buildingData[eElementCategory] : null);
			}
			return result;
		}

		/// <summary>
		/// Returns the shared mSelectedTreeData object itself, so callers all see the same
		/// collection. When that collection is empty, it is rebuilt from the tree selection first.
		/// If it is still empty, the empty collection is returned rather than null. With
		/// bMultiSelect false, a multiple selection returns null.
		/// </summary>
		protected BrxArray getCurrentQuantityDataArrayFromTree([MarshalAs(UnmanagedType.U1)] bool bMultiSelect)
		{
			if (!bMultiSelect && treeHasMultiSelection(false))
			{
				return null;
			}
			if (mSelectedTreeData.size() <= 0)
			{
				updateDialogAfterTreeSelection();
			}
			return mSelectedTreeData;
		}

		/// <summary>
		/// Walks each selected node, appending its elements to mSelectedTreeData and narrowing the
		/// list of highlight methods. It does not empty mSelectedTreeData first. It then refills
		/// the highlight box, keeping the previously chosen method selected when it is still
		/// offered.
		/// </summary>
		protected void updateDialogAfterTreeSelection()
		{
			BrxIntArray highlightTypes = new BrxIntArray();
			int nodeCount = mTreeCategory.SelectedNodes.size();
			for (int i = 0; i < nodeCount; ++i)
			{
				TreeNode treeNode = mTreeCategory.SelectedNodes.getAt(i) as TreeNode;
				if (treeNode != null)
				{
					_updateDialogAfterTreeSelection(treeNode, 0, ref highlightTypes);
				}
			}
			// The current method is read before the box is cleared, so it can be found again among
			// the new entries.
			HighlightMethod currentMethod = BrxUiConvertBuildingBook.stringToHighlightMethod(cmbHighlightType.Text);
			cmbHighlightType.clear();
			if (highlightTypes == null)
			{
				highlightTypes = new BrxIntArray();
			}
			if (highlightTypes.Count <= 0)
			{
				// When no node offers any method, the list gets the single value 5, so the box
				// always has an entry to select.
				highlightTypes.Add(5);
			}
			int typeCount = highlightTypes.Count;
			for (int i = 0; i < typeCount; ++i)
			{
				HighlightMethod method = (HighlightMethod)highlightTypes[i];
				cmbHighlightType.Items.Add(BrxUiConvertBuildingBook.highlightMethodToString(method));
				if (method == currentMethod)
				{
					// If the old method is not among the new entries, mHighlightMethodSelected
					// keeps its old index, which the range check below may reset. For example, an
					// old index of 3 with two entries becomes 0.
					mHighlightMethodSelected = i;
				}
			}
			if (mHighlightMethodSelected < 0 || mHighlightMethodSelected >= cmbHighlightType.Items.Count)
			{
				mHighlightMethodSelected = 0;
			}
			cmbHighlightType.SelectedIndex = mHighlightMethodSelected;
			updateTrackBarState();
		}

		/// <summary>
		/// Handles one node, recursing into the children of group nodes. It adds the node's
		/// elements to the shared selection. Nodes with elements also adjust highlightTypes using
		/// the methods their category's data structure reports.
		/// </summary>
		protected void _updateDialogAfterTreeSelection(TreeNode node, int idx, ref BrxIntArray highlightTypes)
		{
			if (node == null)
			{
				return;
			}
			BrxUiBuildingBookCategoryTreeData treeData = node.Tag as BrxUiBuildingBookCategoryTreeData;
			if (treeData == null)
			{
				return;
			}
			// The depth counter goes up once per level, so selected nodes get 1 and their children
			// 2 or more, except a group's first child, which takes the group's depth. It decides below whether a node replaces the highlight list or narrows
			// it.
			idx++;
			if (highlightTypes == null)
			{
				highlightTypes = new BrxIntArray();
			}
			// The node's data array is appended with the += operator, before the group test, so
			// group nodes pass through here too.
			mSelectedTreeData.op_AdditionAssignment(treeData.DataArray);
			BrxProcessContextData context = new BrxProcessContextData();
			BrxBuildingBookCalculationTypeData currentEditedCalculationType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
			// FoundData is false only while the calculation type under edit has UiUpdated unset.
			// It is true when there is no such type.
			if (currentEditedCalculationType != null && !currentEditedCalculationType.UiUpdated)
			{
				context.FoundData = false;
			}
			else
			{
				context.FoundData = true;
			}
			if (treeData.DataArray == null)
			{
				// Only these group categories recurse into their children; any other node without
				// data adds nothing more.
				if (treeData.FilterCategory == EFilterCategory.kWalls || treeData.FilterCategory == EFilterCategory.kCeilings_Result || treeData.FilterCategory == EFilterCategory.kRoofs_Result || treeData.FilterCategory == EFilterCategory.kFoundation_Slabs || treeData.FilterCategory == EFilterCategory.kProject)
				{
					int num = 0;
					int count = node.Nodes.Count;
					while (num < count)
					{
						TreeNode childNode = node.Nodes[num];
						_updateDialogAfterTreeSelection(childNode, (num == 0) ? (idx - 1) : idx, ref highlightTypes);
						num++;
					}
				}
				return;
			}
			// The selection's DefaultData is taken from the first node met that has a data array.
			if (mSelectedTreeData.DefaultData == null && mSelectedTreeData != null && treeData.DataArray != null)
			{
				mSelectedTreeData.DefaultData = treeData.DataArray.DefaultData;
			}
			BrxQuantityElementBaseData dataStructure = BrxBuildingbookFilterCategoryEnumHandleData.getDataStructure(treeData.FilterCategory);
			if (dataStructure == null)
			{
				return;
			}
			// The data structure writes its supported highlight methods into context.ExtraData.
			dataStructure.process(ProcessType.kUiGetSupportedHighlightMethods, context);
			BrxIntArray nodeHighlightTypes = context.ExtraData as BrxIntArray;
			if (idx <= 1)
			{
				highlightTypes = nodeHighlightTypes;
				return;
			}
			// This removes from the list every method the node does not offer. For example, if a
			// group's first child offers A and B and the second child offers only B, then B is
			// left.
			for (int num = highlightTypes.Count - 1; num >= 0; --num)
			{
				int item = highlightTypes[num];
				if (!nodeHighlightTypes.Contains(item))
				{
					highlightTypes.RemoveAt(num);
				}
			}
		}

		/// <summary>
		/// Returns the material-summary rows for a tree node. For an opening kind, that is a
		/// one-entry array. For other categories, it is the category summary's Components, with
		/// foundation layers summarised under foundation slabs. With the first two tree filter
		/// entries, the summary is taken for the level named by the node's root. It returns null
		/// for a missing node, tag or summary.
		/// </summary>
		protected BrxCalculationSummarySubDataArray getCurrentProjectSummaryArray(TreeNode selNode)
		{
			if (selNode == null)
			{
				return null;
			}
			if (selNode.Tag == null)
			{
				return null;
			}
			bool useLevel = false;
			if (mCmbTreeFilter.SelectedIndex == 0 || mCmbTreeFilter.SelectedIndex == 1)
			{
				useLevel = true;
			}
			BrxUiBuildingBookCategoryTreeData treeData = selNode.Tag as BrxUiBuildingBookCategoryTreeData;
			if (treeData == null)
			{
				return null;
			}
			EFilterCategory filterCategory = treeData.FilterCategory;
			if ((int)filterCategory >= 24 && (int)filterCategory <= 30)
			{
				// An opening kind's single summary is wrapped in a new array, which also uses it
				// as DefaultData.
				BrxCalculationSummarySubDataArray summaryArray = new BrxCalculationSummarySubDataArray();
				BrxCalculationSummarySubData summaryData;
				if (!useLevel)
				{
					summaryData = mCalculationSummary.getSummaryDataForCategory(filterCategory);
				}
				else
				{
					string levelNameFromTree = getLevelNameFromTree(selNode);
					summaryData = mCalculationSummary.getSummaryDataForCategory(filterCategory, levelNameFromTree);
				}
				summaryArray.add(summaryData);
				summaryArray.DefaultData = summaryData;
				return summaryArray;
			}
			// kFoundationLayers has no summary of its own and reads kFoundation_Slabs; every other
			// category reads its own.
			filterCategory = ((treeData.FilterCategory != EFilterCategory.kFoundationLayers) ? treeData.FilterCategory : EFilterCategory.kFoundation_Slabs);
			BrxCalculationSummarySubData categorySummary;
			if (!useLevel)
			{
				categorySummary = mCalculationSummary.getSummaryDataForCategory(filterCategory);
			}
			else
			{
				string levelNameFromTree2 = getLevelNameFromTree(selNode);
				categorySummary = mCalculationSummary.getSummaryDataForCategory(filterCategory, levelNameFromTree2);
			}
			if (categorySummary == null)
			{
				return null;
			}
			return categorySummary.Components;
		}

		/// <summary>
		/// Returns the saved grid state for a category, keyed by the category's int value. On first
		/// use it creates and stores an empty state, so later calls return the same object and
		/// changes to it persist.
		/// </summary>
		protected BrxDataGridViewState getGrdState(EFilterCategory surfType)
		{
			BrxDataGridViewState state = mGrdDatas.getValue((int)surfType) as BrxDataGridViewState;
			if (state == null)
			{
				state = new BrxDataGridViewState();
				mGrdDatas.add((int)surfType, state);
			}
			return state;
		}

		/// <summary>
		/// The level a tree node stands under: the text of its root node, which is the level node
		/// when the tree is grouped by level.
		/// </summary>
		protected string getLevelNameFromTree(TreeNode node)
		{
			if (node == null)
			{
				return null;
			}
			// Climbs to the top of the tree, so every node in a branch gives the same name.
			TreeNode root = node;
			while (root.Parent != null)
			{
				root = root.Parent;
			}
			// An extended root that wraps a virtual node reports the virtual node's text; any
			// other root reports its own text.
			BrxUiTreeNodeExtended rootNode = root as BrxUiTreeNodeExtended;
			if (rootNode != null && rootNode.VirtualNode != null)
			{
				return rootNode.VirtualNode.Text;
			}
			return root.Text;
		}

		/// <summary>
		/// Expand is offered while some branch is collapsed, collapse while some branch is open;
		/// highlight and the node menu need a selected node.
		/// </summary>
		protected void updateTreeControlStates()
		{
			bool hasSelection = mTreeCategory.SelectedNode != null;
			mBtnExpandTree.Enabled = hasTreeNodeInState(mTreeCategory.Nodes, false);
			mBtnCollapseTree.Enabled = hasTreeNodeInState(mTreeCategory.Nodes, true);
			mBtnHighlightTreeItem.Enabled = hasSelection;
			mnuTreeHighlight.Enabled = hasSelection;
			mnuTreeExpand.Enabled = hasSelection;
			mnuTreeCollapse.Enabled = hasSelection;
		}

		private static bool hasTreeNodeInState(TreeNodeCollection nodes, bool bExpanded)
		{
			foreach (TreeNode node in nodes)
			{
				// Only nodes with children count. A node matches when its own state equals
				// bExpanded or when a branch below it matches. The search also looks inside
				// collapsed nodes, so an expanded root with a collapsed child that has children
				// enables both buttons.
				if (node.Nodes.Count > 0 && (node.IsExpanded == bExpanded || hasTreeNodeInState(node.Nodes, bExpanded)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the results grid with dataArray. Each category keeps its own column layout: one
		/// shown before gets its saved layout back, a new one starts from its default widths.
		/// </summary>
		protected void updateGridCtrl(BrxArray dataArray)
		{
			mGridBbi.clear(false);
			// A group node (a level or the project, walls, ceilings, roofs) holds no elements of
			// its own: the elements of its sub-categories are of several kinds, which one set of
			// columns cannot show, and the grid stays empty with the group's message.
			if (dataArray == null || (mTreeCategory.SelectedNode?.Tag as BrxUiBuildingBookCategoryTreeData)?.DataArray == null)
			{
				return;
			}
			// The state is chosen by the dialog's current category, not by the data, so the caller
			// must set mCurrentFilterCategory first.
			BrxDataGridViewState state = getGrdState(mCurrentFilterCategory);
			// The rows' edits go to the data of their kind, as the subareas dialog's go to its
			// kind's prototype: here the first row's data, which also makes the columns.
			mGridBbi.getPropertyArrayArray().WorkWithData = dataArray.getAt(0) as BrxIDataProperties;
			mGridBbi.DefaultColWidths = BrxBuildingbookFilterCategoryEnumHandleData.getGridDefaultSize(mCurrentFilterCategory);
			// A saved state is used only once it holds column widths; otherwise null is passed and
			// the default widths set just above apply.
			mGridBbi.init(state.mColWidths.Count > 0 ? state : null);
			mGridBbi.init(dataArray);
		}

		/// <summary>
		/// Shows the totals of the selected tree node on the material totals tab. The summary is
		/// computed on first use and again after the results were edited; a multiple selection
		/// leaves the grid empty with its message.
		/// </summary>
		protected void updateProjectSummaryGrid()
		{
			// Nothing is done unless the material totals tab is showing.
			if (tabCtrl.SelectedTab != tabMatTotals)
			{
				return;
			}
			// Once Calculated is set, the summary is reused without recomputing it.
			if (!mCalculationSummary.Calculated)
			{
				BrxCalculationSummaryDataManager.instance().computeSummary(BrxBuildingBookManager.instance().CurrentEditedCalculationType, mCalculationSummary);
			}
			grdProjectSummary.clear(false);
			if (!treeHasMultiSelection(true))
			{
				BrxCalculationSummarySubDataArray summaryArray = getCurrentProjectSummaryArray(mTreeCategory.SelectedNode);
				if (summaryArray != null)
				{
					// Its rows stand at their grid level less the first row's (the grid's top).
					BrxPropertiesContext context = new BrxPropertiesContext();
					// The first row's GridLevel gives the offset; for example, a first row at
					// level 2 puts it at 0 and its children at 1. A null first row gives 0.
					context.IntData = (summaryArray.getAt(0) as BrxCalculationSummarySubData)?.GridLevel ?? 0;
					context.ExtraDataArray.Add(summaryArray);
					grdProjectSummary.init(summaryArray, context);
				}
			}
			// Column hiding runs even when the grid was left empty.
			autoHideEmptyProjectSummaryColumns(true);
		}

		/// <summary>
		/// Rebuilds the category tree from the building data for the grouping chosen in the tree
		/// filter box: one root per level, discipline or the document, under it the element
		/// categories (walls, openings, ceilings, roofs and structural foundations with their
		/// sub-categories) and, for ByLevelAndType, the element types. Each node holds the
		/// elements of its branch and shows their number, which hiding empty nodes tests.
		/// </summary>
		protected void updateTreeItems()
		{
			BrxBuildingData buildingData = mData as BrxBuildingData;
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
			if (buildingData == null || resourceManager == null)
			{
				return;
			}
			BrxIntArray allCategories = null;
			BrxIntArray modelCategories = null;
			// categAll_Result gives every category used to find the elements; categModel_Result
			// gives the top-level categories under each root.
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categAll_Result, ref allCategories);
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(EFilterCategory.categModel_Result, ref modelCategories);
			if (allCategories == null || modelCategories == null)
			{
				return;
			}
			// The box's index is cast straight to the grouping enum, so the order of its entries
			// must match the enum values.
			BrxBuildingBookCategoryTreeFilter treeFilter = (BrxBuildingBookCategoryTreeFilter)mCmbTreeFilter.SelectedIndex;
			// The roots in the order their first element is met, and each element's root (every
			// category the tree shows is one of all the categories).
			List<string> rootNames = new List<string>();
			Dictionary<BrxQuantityData, string> rootOf = new Dictionary<BrxQuantityData, string>();
			// An element found in several category arrays is given its root only once; roots are
			// kept in the order they are first met.
			for (int i = 0; i < allCategories.Count; i++)
			{
				BrxArray dataArray = getDataArray((EFilterCategory)allCategories[i]);
				for (int j = 0; dataArray != null && j < dataArray.size(); j++)
				{
					BrxQuantityData quantityData = dataArray.getAt(j) as BrxQuantityData;
					if (quantityData == null || rootOf.ContainsKey(quantityData))
					{
						continue;
					}
					string rootName = getTreeRootName(quantityData, treeFilter, resourceManager);
					rootOf.Add(quantityData, rootName);
					if (!rootNames.Contains(rootName))
					{
						rootNames.Add(rootName);
					}
				}
			}
			// Clearing the selection makes the next getCurrentQuantityDataArrayFromTree call
			// rebuild it from the new tree.
			mSelectedTreeData.removeAll();
			mSelectedTreeData.DefaultData = null;
			mTreeCategory.VirtualNodes.removeAll();
			BrxBuildingbookFilterCategoryEnumHandleData categoryNames = new BrxBuildingbookFilterCategoryEnumHandleData();
			foreach (string rootName in rootNames)
			{
				BrxUiVirtualTreeNode rootNode = new BrxUiVirtualTreeNode(0, rootName);
				// A root holds no data array and has the kProject category, so counting and
				// selection treat it as the project group that adds up its children.
				rootNode.Data = new BrxUiBuildingBookCategoryTreeData(null, BrxUiBuildingBookCategoryTreeData.BuildingBookCategoryTreeLevel.kLevel, null, EFilterCategory.kProject);
				int count = 0;
				for (int i = 0; i < modelCategories.Count; i++)
				{
					count += addCategoryTreeNode(rootNode, (EFilterCategory)modelCategories[i], rootName, rootOf, treeFilter, categoryNames);
				}
				// A root's number is the sum of the numbers its top-level category nodes return.
				rootNode.NumberToDisplay = count;
				mTreeCategory.VirtualNodes.add(rootNode);
			}
			mTreeCategory.reapplyFilter(true, false);
			if (mTreeCategory.Nodes.Count > 0)
			{
				// The first root is selected, so later code reading SelectedNode finds a node
				// whenever the tree has roots.
				mTreeCategory.SelectedNode = mTreeCategory.Nodes[0];
			}
			updateTreeControlStates();
		}

		/// <summary>
		/// The root an element goes under: its level, its discipline (structure when it is
		/// structural) or the document.
		/// </summary>
		private static string getTreeRootName(BrxQuantityData quantityData, BrxBuildingBookCategoryTreeFilter treeFilter, BrxResourceManager resourceManager)
		{
			// The discipline and document groupings are handled here; every other grouping uses
			// the element's level.
			switch (treeFilter)
			{
			case BrxBuildingBookCategoryTreeFilter.BrxBookFilterByDiscipline:
			{
				bool bStructural = false;
				// bStructural stays false unless the field is read as true, so elements without
				// the flag go under architecture.
				quantityData.getGeneralFieldValueExt((int)GeneralFields.kStructural, ref bStructural);
				return resourceManager.getString(bStructural ? "Tree_Discipline_Structure" : "Tree_Discipline_Architecture");
			}
			case BrxBuildingBookCategoryTreeFilter.BrxBookFilterByDocument:
				return BrxContext.currentContext().document().Title;
			default:
			{
				string levelName = null;
				quantityData.getGeneralFieldValueExt((int)GeneralFields.kLevel, ref levelName);
				return levelName;
			}
			}
		}

		/// <summary>
		/// Adds the node of one category under parent, holding the category's elements under that
		/// root, with its sub-categories or element types below; returns the number of elements
		/// in the branch. A group (walls, ceilings, roofs, structural foundations) holds no
		/// elements of its own.
		/// </summary>
		private int addCategoryTreeNode(BrxUiVirtualTreeNode parent, EFilterCategory category, string rootName, Dictionary<BrxQuantityData, string> rootOf, BrxBuildingBookCategoryTreeFilter treeFilter, BrxBuildingbookFilterCategoryEnumHandleData categoryNames)
		{
			BrxArray dataArray = null;
			BrxArray categoryData = getDataArray(category);
			if (categoryData != null)
			{
				// The node's array keeps the category's DefaultData but holds only the elements
				// filed under this root. For example, a wall category with 5 walls, 2 of them on
				// this level, gets 2.
				dataArray = new BrxArray(false, false, -1);
				dataArray.DefaultData = categoryData.DefaultData;
				for (int i = 0; i < categoryData.size(); i++)
				{
					BrxQuantityData quantityData = categoryData.getAt(i) as BrxQuantityData;
					if (quantityData != null && rootOf[quantityData] == rootName)
					{
						dataArray.add(quantityData);
					}
				}
			}
			BrxUiVirtualTreeNode node = new BrxUiVirtualTreeNode(0, categoryNames.convertEnumItemToString((int)category));
			node.Data = new BrxUiBuildingBookCategoryTreeData(parent, BrxUiBuildingBookCategoryTreeData.BuildingBookCategoryTreeLevel.kCategory, dataArray, category);
			// A category with its own data shows its own element count. Only a group without data
			// takes the sum of its sub-categories.
			int count = dataArray != null ? dataArray.size() : 0;
			BrxIntArray subCategories = null;
			BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(category, ref subCategories);
			if (subCategories != null)
			{
				int subCount = 0;
				for (int i = 0; i < subCategories.Count; i++)
				{
					subCount += addCategoryTreeNode(node, (EFilterCategory)subCategories[i], rootName, rootOf, treeFilter, categoryNames);
				}
				if (dataArray == null)
				{
					count = subCount;
				}
			}
			else if (dataArray != null && treeFilter == BrxBuildingBookCategoryTreeFilter.BrxBookFilterByLevelAndType)
			{
				addTypeTreeNodes(node, dataArray, category);
			}
			node.NumberToDisplay = count;
			parent.Nodes.add(node);
			return count;
		}

		/// <summary>
		/// Adds one node per element type ("family : type") of dataArray under node.
		/// </summary>
		private static void addTypeTreeNodes(BrxUiVirtualTreeNode node, BrxArray dataArray, EFilterCategory category)
		{
			// The two lists run in parallel: the name at index i owns the array at index i, in
			// first-seen order.
			List<string> typeNames = new List<string>();
			List<BrxArray> typeData = new List<BrxArray>();
			for (int i = 0; i < dataArray.size(); i++)
			{
				BrxQuantityData quantityData = dataArray.getAt(i) as BrxQuantityData;
				if (quantityData == null)
				{
					continue;
				}
				string familyName = null;
				string typeName = null;
				quantityData.getGeneralFieldValueExt((int)GeneralFields.kFamilyName, ref familyName);
				quantityData.getGeneralFieldValueExt((int)GeneralFields.kTypeName, ref typeName);
				// A missing family or type name formats as empty, so both missing give " : ", and
				// such elements share one node.
				string name = string.Format("{0} : {1}", familyName, typeName);
				int index = typeNames.IndexOf(name);
				if (index < 0)
				{
					// Each type array takes the category's DefaultData, like the category node's
					// own array.
					BrxArray typeArray = new BrxArray(false, false, -1);
					typeArray.DefaultData = dataArray.DefaultData;
					typeNames.Add(name);
					typeData.Add(typeArray);
					index = typeNames.Count - 1;
				}
				typeData[index].add(quantityData);
			}
			for (int i = 0; i < typeNames.Count; i++)
			{
				BrxUiVirtualTreeNode typeNode = new BrxUiVirtualTreeNode(0, typeNames[i]);
				typeNode.Data = new BrxUiBuildingBookCategoryTreeData(node, BrxUiBuildingBookCategoryTreeData.BuildingBookCategoryTreeLevel.kType, typeData[i], category);
				// A type node's number is how many elements it holds.
				typeNode.NumberToDisplay = typeData[i].size();
				node.Nodes.add(typeNode);
			}
		}
	}
}
