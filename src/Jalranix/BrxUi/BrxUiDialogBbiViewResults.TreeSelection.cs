/*
 * Decides whether the category tree's current selection must be handled as a multiple selection
 * rather than as one data set. A lone group node with no data counts as multiple unless a summary
 * is requested. A selection of several nodes counts as single only if every tagged node lies in
 * the data-category range and all share one default data type.
 */
using System;
using System.Windows.Forms;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxUi
{
    public partial class BrxUiDialogBbiViewResults : BrxUiDialog, BrxIDataPropertiesEditor
    {
        protected bool treeHasMultiSelection(bool forSummary)
        {
            BrxUiBuildingBookCategoryTreeData categoryData;
            BrxUiBuildingBookCategoryTreeData selectedCategoryData;
            // A single group node (root, build, hardscape and parking, open space or preferences)
            // without a data array stands for many items, so it counts as multiple except when
            // forSummary is true.
            if (this.mTreeCategory.SelectedNodes.size() == 1U && this.mTreeCategory.SelectedNode != null)
            {
                selectedCategoryData = (this.mTreeCategory.SelectedNode.Tag as BrxUiBuildingBookCategoryTreeData);
                if (selectedCategoryData != null && selectedCategoryData.DataArray == null && (selectedCategoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryRoot || selectedCategoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryBuild || selectedCategoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryHardscapeAndParking || selectedCategoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryOpenSpace || selectedCategoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryPreferences))
                {
                    return !forSummary;
                }
            }
            // Any other single selection, or an empty one, is not multiple.
            if (this.mTreeCategory.SelectedNodes != null && this.mTreeCategory.SelectedNodes.size() <= 1U)
            {
                return false;
            }
            System.Type firstDataType = null;
            int index = 0;
            int count = this.mTreeCategory.SelectedNodes.size();
            // Items that are not TreeNodes, or that carry no category data, are skipped without
            // ending the scan.
            while (index < count)
            {
                object item = this.mTreeCategory.SelectedNodes.getAt(index);
                TreeNode treeNode;
                if ((treeNode = (item as TreeNode)) != null)
                {
                    categoryData = (treeNode.Tag as BrxUiBuildingBookCategoryTreeData);
                    if (categoryData != null)
                    {
                        if (categoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryRoot || categoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryBuild || categoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryHardscapeAndParking || categoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryOpenSpace || categoryData.FilterCategory == Jalranix.BrxData.EFilterCategory.kCategoryPreferences)
                        {
                            return true;
                        }
                        // Only categories from kCategoryXref up to, but not including,
                        // kCategoryCustom can be combined; any other category makes the selection
                        // multiple.
                        if (categoryData.FilterCategory >= Jalranix.BrxData.EFilterCategory.kCategoryXref && categoryData.FilterCategory < Jalranix.BrxData.EFilterCategory.kCategoryCustom)
                        {
                            if (categoryData.DataArray != null && categoryData.DataArray.DefaultData != null)
                            {
                                // The node at index 0 sets the reference type. If that node was
                                // skipped, firstDataType stays null, so any later typed node
                                // returns true. Example: default data types A, A, B return true at
                                // the third node, while A, A reach the final false.
                                if (index == 0)
                                {
                                    firstDataType = categoryData.DataArray.DefaultData.GetType();
                                }
                                else if (firstDataType != categoryData.DataArray.DefaultData.GetType())
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                // A node without a data array or default data cannot be compared,
                                // so it counts as mixed.
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                index++;
            }
            // Every tagged node shared one default data type.
            return false;
        }
    }
}
