namespace Jalranix.RrxUi
{
    partial class RrxUiDialogPropertiesMaterialStyle
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                try
                {
                    base.Dispose( true );
                }
                finally
                {
                    try
                    {
                        mRooms.Dispose();
                    }
                    finally
                    {
                        mMaterials.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose( false );
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RrxUiDialogPropertiesMaterialStyle ) );
            this.Cancel = new System.Windows.Forms.Button();
            this.OK = new System.Windows.Forms.Button();
            this.Help = new System.Windows.Forms.Button();
            this.mDataGridView = new Jalranix.RrxUi.RrxUiPropertyListView();
            this.mComboBoxType = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.mLblType = new System.Windows.Forms.Label();
            this.mComboBoxFamily = new Jalranix.RrxUi.RrxUiComboBoxExtended();
            this.mLblFamily = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip( this.components );
            this.mButtonLoad = new System.Windows.Forms.Button();
            this.bitBtnImgList = new System.Windows.Forms.ImageList( this.components );
            this.mButtonDelete = new System.Windows.Forms.Button();
            this.mButtonRename = new System.Windows.Forms.Button();
            this.mButtonDuplicate = new System.Windows.Forms.Button();
            ( (System.ComponentModel.ISupportInitialize)( this.mDataGridView ) ).BeginInit();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            resources.ApplyResources( this.Cancel, "Cancel" );
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // OK
            // 
            resources.ApplyResources( this.OK, "OK" );
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            // 
            // Help
            // 
            resources.ApplyResources( this.Help, "Help" );
            this.Help.Name = "Help";
            this.Help.UseVisualStyleBackColor = true;
            // 
            // mDataGridView
            // 
            resources.ApplyResources( this.mDataGridView, "mDataGridView" );
            this.mDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mDataGridView.MessageWhenEmpty = "";
            this.mDataGridView.Name = "mDataGridView";
            this.mDataGridView.ShowChangedCells = false;
            this.mDataGridView.ShowMessageWhenEmpty = false;
            // 
            // mComboBoxType
            // 
            resources.ApplyResources( this.mComboBoxType, "mComboBoxType" );
            this.mComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxType.FormattingEnabled = true;
            this.mComboBoxType.ImgList = null;
            this.mComboBoxType.Name = "mComboBoxType";
            this.mComboBoxType.OwnerDraw = false;
            this.mComboBoxType.Sorted = true;
            // 
            // mLblType
            // 
            resources.ApplyResources( this.mLblType, "mLblType" );
            this.mLblType.Name = "mLblType";
            // 
            // mComboBoxFamily
            // 
            resources.ApplyResources( this.mComboBoxFamily, "mComboBoxFamily" );
            this.mComboBoxFamily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mComboBoxFamily.FormattingEnabled = true;
            this.mComboBoxFamily.ImgList = null;
            this.mComboBoxFamily.Name = "mComboBoxFamily";
            this.mComboBoxFamily.OwnerDraw = false;
            // 
            // mLblFamily
            // 
            resources.ApplyResources( this.mLblFamily, "mLblFamily" );
            this.mLblFamily.Name = "mLblFamily";
            // 
            // mButtonLoad
            // 
            resources.ApplyResources( this.mButtonLoad, "mButtonLoad" );
            this.mButtonLoad.FlatAppearance.BorderSize = 0;
            this.mButtonLoad.ImageList = this.bitBtnImgList;
            this.mButtonLoad.Name = "mButtonLoad";
            this.toolTip.SetToolTip( this.mButtonLoad, resources.GetString( "mButtonLoad.ToolTip" ) );
            this.mButtonLoad.UseVisualStyleBackColor = true;
            // 
            // bitBtnImgList
            // 
            this.bitBtnImgList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "bitBtnImgList.ImageStream" ) ) );
            this.bitBtnImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.bitBtnImgList.Images.SetKeyName( 0, "load" );
            this.bitBtnImgList.Images.SetKeyName( 1, "duplicate" );
            this.bitBtnImgList.Images.SetKeyName( 2, "rename" );
            this.bitBtnImgList.Images.SetKeyName( 3, "delete" );
            // 
            // mButtonDelete
            // 
            resources.ApplyResources( this.mButtonDelete, "mButtonDelete" );
            this.mButtonDelete.FlatAppearance.BorderSize = 0;
            this.mButtonDelete.ImageList = this.bitBtnImgList;
            this.mButtonDelete.Name = "mButtonDelete";
            this.toolTip.SetToolTip( this.mButtonDelete, resources.GetString( "mButtonDelete.ToolTip" ) );
            this.mButtonDelete.UseVisualStyleBackColor = true;
            // 
            // mButtonRename
            // 
            resources.ApplyResources( this.mButtonRename, "mButtonRename" );
            this.mButtonRename.FlatAppearance.BorderSize = 0;
            this.mButtonRename.ImageList = this.bitBtnImgList;
            this.mButtonRename.Name = "mButtonRename";
            this.toolTip.SetToolTip( this.mButtonRename, resources.GetString( "mButtonRename.ToolTip" ) );
            this.mButtonRename.UseVisualStyleBackColor = true;
            // 
            // mButtonDuplicate
            // 
            resources.ApplyResources( this.mButtonDuplicate, "mButtonDuplicate" );
            this.mButtonDuplicate.FlatAppearance.BorderSize = 0;
            this.mButtonDuplicate.ImageList = this.bitBtnImgList;
            this.mButtonDuplicate.Name = "mButtonDuplicate";
            this.toolTip.SetToolTip( this.mButtonDuplicate, resources.GetString( "mButtonDuplicate.ToolTip" ) );
            this.mButtonDuplicate.UseVisualStyleBackColor = true;
            // 
            // RrxUiDialogPropertiesMaterialStyle
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add( this.mButtonLoad );
            this.Controls.Add( this.mButtonDelete );
            this.Controls.Add( this.mButtonRename );
            this.Controls.Add( this.mButtonDuplicate );
            this.Controls.Add( this.Cancel );
            this.Controls.Add( this.OK );
            this.Controls.Add( this.Help );
            this.Controls.Add( this.mDataGridView );
            this.Controls.Add( this.mComboBoxType );
            this.Controls.Add( this.mLblType );
            this.Controls.Add( this.mComboBoxFamily );
            this.Controls.Add( this.mLblFamily );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RrxUiDialogPropertiesMaterialStyle";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ( (System.ComponentModel.ISupportInitialize)( this.mDataGridView ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        protected System.Windows.Forms.Button OK;
        protected System.Windows.Forms.Button Cancel;
        protected System.Windows.Forms.Button Help;
        protected RrxUiPropertyListView mDataGridView;
        protected RrxUiComboBoxExtended mComboBoxType;
        protected System.Windows.Forms.Label mLblType;
        protected RrxUiComboBoxExtended mComboBoxFamily;
        protected System.Windows.Forms.Label mLblFamily;
        protected System.Windows.Forms.ToolTip toolTip;
        protected System.Windows.Forms.ImageList bitBtnImgList;
        protected System.Windows.Forms.Button mButtonLoad;
        protected System.Windows.Forms.Button mButtonDelete;
        protected System.Windows.Forms.Button mButtonRename;
        protected System.Windows.Forms.Button mButtonDuplicate;
    }
}
