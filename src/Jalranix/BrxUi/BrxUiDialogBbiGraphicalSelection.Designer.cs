using System;

namespace Jalranix.BrxUi
{
    partial class BrxUiDialogBbiGraphicalSelection
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        ///
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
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
                        ((IDisposable)mSelectionData)?.Dispose();
                    }
                    finally
                    {
                        ((IDisposable)mSelectedElements)?.Dispose();
                    }
                }

            }
            else
            {
                base.Dispose(false);
            }
        }

        private Jalranix.BrxData.BrxSelectionFilterData mSelectionFilter = null;

        public Jalranix.BrxData.BrxSelectionFilterData SelectionFilter
        {
            get
            {
                return mSelectionFilter;
            }
            set
            {
                mSelectionFilter = value;
            }
        }

        private readonly System.Collections.Generic.List<BrxViewData> mViews = null;
        private readonly Jalranix.BrxData.BrxElementIdArray mSelectedElements = null;
        private readonly BrxBbiGraphSelCategoryDataArray mSelectionData = null;

        // Ids of the first child category of each parent category
        private const int FirstElementsChildId = 21;
        private const int FirstFamiliesChildId = 24;
        private const int FirstModelChildId = 31;
        private const int FirstReservedChildId = 33;
        private const int FirstScan3DChildId = 35;
        private const int EndOfChildIds = 37;

        /**
         * @brief  Update buttons based on check box status
         */
        private void setButtonsEnableFlag()
        {
            int cntChecked = 0;
            int cntUnchecked = 0;

            getCheckCounts(ref cntChecked, ref cntUnchecked);

            mButtonCheckAll.Enabled = (cntUnchecked > 0);
            mButtonCheckNone.Enabled = (cntChecked > 0);
        }

        /**
         * @brief  Get the item specified by its id. Return NULL if it cannot be found.
         *         Assumes that the child items are only one level deep
         */
        private BrxBbiGraphSelCategoryData getDataById(Jalranix.BrxData.EFilterCategory itemID)
        {
            BrxBbiGraphSelCategoryData foundItem = null;
            int id = (int)itemID;

            if (id < 0 || id >= EndOfChildIds)
            {
                return null;
            }

            // Walk through the items in the data array
            if (id < FirstElementsChildId)
            {
                foundItem = mSelectionData.getAt(id) as BrxBbiGraphSelCategoryData;
            }
            else
            {
                Jalranix.BrxData.EFilterCategory parentId;
                int firstChildId;
                if (id < FirstFamiliesChildId)
                {
                    parentId = Jalranix.BrxData.EFilterCategory.kElements;
                    firstChildId = FirstElementsChildId;
                }
                else if (id < FirstModelChildId)
                {
                    parentId = Jalranix.BrxData.EFilterCategory.kFamilies;
                    firstChildId = FirstFamiliesChildId;
                }
                else if (id < FirstReservedChildId)
                {
                    parentId = Jalranix.BrxData.EFilterCategory.kModel;
                    firstChildId = FirstModelChildId;
                }
                else if (id < FirstScan3DChildId)
                {
                    parentId = Jalranix.BrxData.EFilterCategory.kReserved;
                    firstChildId = FirstReservedChildId;
                }
                else
                {
                    parentId = Jalranix.BrxData.EFilterCategory.kScan3D;
                    firstChildId = FirstScan3DChildId;
                }

                // Check the sub-items children of the parent category
                BrxBbiGraphSelCategoryData parentItem = getDataById(parentId);
                if (parentItem == null)
                {
                    return null;
                }
                if (parentItem.Subelements == null)
                {
                    return null;
                }
                int childIndex = id - firstChildId;

                if (childIndex >= 0 && childIndex <= parentItem.Subelements.size())
                {
                    foundItem = parentItem.Subelements.getAt(childIndex) as BrxBbiGraphSelCategoryData;
                }
                else
                {
                    foundItem = null; // this is an error case!
                }
            }

            return foundItem;
        }

        /**
         * @brief  Either check all or none of the check boxes based on the supplied parameter
         */
        private void toggleAll(bool bCheck)
        {
            Jalranix.BrxUtils.BrxIntArray indexArr = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                Jalranix.BrxData.EFilterCategory.kFirst,
                ref indexArr);

            if (indexArr != null)
            {
                for (int i = 0; i < indexArr.Count; i++)
                {
                    Jalranix.BrxData.EFilterCategory enumKey = (Jalranix.BrxData.EFilterCategory)indexArr[i];

                    BrxBbiGraphSelCategoryData item = getDataById(enumKey);
                    if (item != null)
                    {
                        item.Selected = bCheck;
                    }
                }

                updateGridData();
                setButtonsEnableFlag();
                updateCategoryTotal(Jalranix.BrxData.EFilterCategory.kElements);
                updateCategoryTotal(Jalranix.BrxData.EFilterCategory.kFamilies);
                updateCategoryTotal(Jalranix.BrxData.EFilterCategory.kModel);
                updateCategoryTotal(Jalranix.BrxData.EFilterCategory.kReserved);
                updateCategoryTotal(Jalranix.BrxData.EFilterCategory.kScan3D);
            }
        }

        /**
        * @brief  Update the displayed total count of all elements in selection data
        */
        private void updateTotals()
        {
            int totalCount = 0;

            Jalranix.BrxUtils.BrxIntArray indexArr = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                Jalranix.BrxData.EFilterCategory.kTopLevel,
                ref indexArr);

            if (indexArr != null)
            {
                for (int i = 0; i < indexArr.Count; i++)
                {
                    Jalranix.BrxData.EFilterCategory enumKey = (Jalranix.BrxData.EFilterCategory)indexArr[i];
                    BrxBbiGraphSelCategoryData item = getDataById(enumKey);
                    if (item != null)
                    {
                        if (item.Selected)
                        {
                            totalCount += item.Count;
                        }
                    }
                }

                mLabelTotal.Text = totalCount.ToString();
            }
        }

        /**
         * @brief  Return the count of checked and unchecked items in the data array
         */
        private void getCheckCounts(ref int cntChecked, ref int cntUnchecked)
        {
            cntUnchecked = 0;
            cntChecked = 0;
            Jalranix.BrxUtils.BrxIntArray indexArr = null;
            BrxBuildingbookFilterCategoryEnumHandleData.getFirstLastIndexByElementCategory(
                Jalranix.BrxData.EFilterCategory.kFirst,
                ref indexArr);

            if (indexArr != null)
            {
                for (int i = 0; i < indexArr.Count; i++)
                {
                    Jalranix.BrxData.EFilterCategory enumKey = (Jalranix.BrxData.EFilterCategory)indexArr[i];

                    BrxBbiGraphSelCategoryData item = getDataById(enumKey);
                    if (item != null)
                    {
                        if (item.Selected)
                        {
                            cntChecked++;
                        }
                        else
                        {
                            cntUnchecked++;
                        }
                    }
                }
            }
        }

        /**
        * @brief  Clear all data and reload from element data array
        */
        private void updateGridData()
        {
            mGridCategory.saveGridState();

            mGridCategory.clear(true);
            mGridCategory.init(mSelectionData);

            mGridCategory.restoreGridState();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrxUiDialogBbiGraphicalSelection));
            this.mGridCategory = new Jalranix.BrxUi.BrxUiPropertyTreeGridView();
            this.mLabelTotal = new System.Windows.Forms.Label();
            this.mComboUseView = new Jalranix.CyvivikUi.CyvivikUiComboBoxExtended();
            this.bitBtnImgList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.mButtonReset = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.mButtonCheckAll = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.mButtonSelectItems = new System.Windows.Forms.Button();
            this.mButtonCheckNone = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mGridCategory)).BeginInit();
            this.SuspendLayout();
            // 
            // mGridCategory
            // 
            this.mGridCategory.AllowUserToAddRows = false;
            this.mGridCategory.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mGridCategory, "mGridCategory");
            this.mGridCategory.DefaultColWidths = "";
            this.mGridCategory.FirstRowDataId = null;
            this.mGridCategory.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.mGridCategory.HideRowHeader = false;
            this.mGridCategory.MessageWhenEmpty = "";
            this.mGridCategory.Name = "mGridCategory";
            this.mGridCategory.RowHeightAdjustment = 0;
            this.mGridCategory.ShowChangedCells = false;
            this.mGridCategory.ShowMessageWhenEmpty = false;
            // 
            // mLabelTotal
            // 
            resources.ApplyResources(this.mLabelTotal, "mLabelTotal");
            this.mLabelTotal.Name = "mLabelTotal";
            // 
            // mComboUseView
            // 
            resources.ApplyResources(this.mComboUseView, "mComboUseView");
            this.mComboUseView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboUseView.FormattingEnabled = true;
            this.mComboUseView.ImgList = null;
            this.mComboUseView.Name = "mComboUseView";
            this.mComboUseView.OwnerDraw = false;
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("bitBtnImgList.ImageStream")));
            this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.bitBtnImgList.Images.SetKeyName(0, "load");
            this.bitBtnImgList.Images.SetKeyName(1, "duplicate");
            this.bitBtnImgList.Images.SetKeyName(2, "rename");
            this.bitBtnImgList.Images.SetKeyName(3, "delete");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // mButtonReset
            // 
            resources.ApplyResources(this.mButtonReset, "mButtonReset");
            this.mButtonReset.Name = "mButtonReset";
            this.mButtonReset.UseVisualStyleBackColor = true;
            this.mButtonReset.Click += new System.EventHandler(this.mButtonReset_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OK_Click);
            // 
            // mButtonCheckAll
            // 
            resources.ApplyResources(this.mButtonCheckAll, "mButtonCheckAll");
            this.mButtonCheckAll.Name = "mButtonCheckAll";
            this.mButtonCheckAll.UseVisualStyleBackColor = true;
            this.mButtonCheckAll.Click += new System.EventHandler(this.mButtonCheckAll_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // mButtonSelectItems
            // 
            resources.ApplyResources(this.mButtonSelectItems, "mButtonSelectItems");
            this.mButtonSelectItems.Name = "mButtonSelectItems";
            this.mButtonSelectItems.UseVisualStyleBackColor = true;
            this.mButtonSelectItems.Click += new System.EventHandler(this.mButtonSelectItems_Click);
            // 
            // mButtonCheckNone
            // 
            resources.ApplyResources(this.mButtonCheckNone, "mButtonCheckNone");
            this.mButtonCheckNone.Name = "mButtonCheckNone";
            this.mButtonCheckNone.UseVisualStyleBackColor = true;
            this.mButtonCheckNone.Click += new System.EventHandler(this.mButtonCheckNone_Click);
            // 
            // BrxUiDialogBbiGraphicalSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.mButtonCheckNone);
            this.Controls.Add(this.mButtonSelectItems);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mComboUseView);
            this.Controls.Add(this.mGridCategory);
            this.Controls.Add(this.mButtonReset);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.mButtonCheckAll);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.mLabelTotal);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrxUiDialogBbiGraphicalSelection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.mGridCategory)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList bitBtnImgList;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button mButtonReset;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button mButtonCheckAll;
        private System.Windows.Forms.Label label2;
        private Jalranix.CyvivikUi.CyvivikUiComboBoxExtended mComboUseView;
        private BrxUiPropertyTreeGridView mGridCategory;
        private System.Windows.Forms.Label mLabelTotal;
        private System.Windows.Forms.Button mButtonSelectItems;
        private System.Windows.Forms.Button mButtonCheckNone;
    }
}
