/*
 * Edits the room assignment type dictionary in a Windows Forms dialog. Most lifecycle calls
 * (loading and saving data, dialog shown, subdialog closed, window state) are forwarded to a
 * shared DrxUiDialogPropertiesData helper, which the constructor wires to the combo boxes, buttons
 * and property grid. setDataToDialog first points mData at the dictionary fetched from the
 * dictionary manager and only then lets the helper fill the controls. A Load click is refused when
 * the selected type is already assigned to a room in the project. A text-file import merges room
 * categories into the dictionary, and OK writes the grid back into mData before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxDataManagers.DrxDeu;

namespace Jalranix.DrxUi {
	/// <summary>
	/// Serves both as the dialog and as the properties editor that its helper calls back into,
	/// which is why the constructor passes this twice.
	/// </summary>
	public class DrxUiDialogPropertiesRoomAssignmentType : DrxUiDialog, DrxIDataPropertiesEditor {

		#region "Variables and constants"
		/// <summary>
		/// Cast to BuiltInParameter in onPropertyEvent to read each room's assigned type as a
		/// string.
		/// </summary>
		const int	ROOM_ASSIGNED_TYPE_PARAMETER_ID= -1006900;

		/// <summary>
		/// Created in the constructor; every forwarding method checks it for null and does nothing
		/// if it is missing.
		/// </summary>
		DrxUiDialogPropertiesData	mDialogProperties= null;

		protected System.Windows.Forms.Button		btnOK;
		protected System.Windows.Forms.Button		btnCancel;
		protected System.Windows.Forms.Button		btnHelp;
		protected System.Windows.Forms.Button		mButtonLoad;
		protected System.Windows.Forms.Button		mButtonDelete;
		protected System.Windows.Forms.Button		mButtonRename;
		protected System.Windows.Forms.Button		mButtonDuplicate;
		protected System.Windows.Forms.Label		mLblType;
		protected System.Windows.Forms.Label		mLblFamily;
		protected System.Windows.Forms.Button		btnImportFromTxt;
		protected System.Windows.Forms.ImageList	imageList;
		protected System.Windows.Forms.ToolTip		toolTip;
		protected DrxUiPropertyListView				mDataGridView;
		protected DrxUiComboBoxExtended				mComboBoxType;
		protected DrxUiComboBoxExtended				mComboBoxFamily;
		private System.ComponentModel.IContainer	components;
		#endregion
		
		#region "Constructor"
		public DrxUiDialogPropertiesRoomAssignmentType(DrxIFormatQuantityData prompt) : base("RoomStyleProps", prompt) {
			try {
				// Must run before the helper is wired, because setDialogControls receives the
				// control fields, which are null until InitializeComponent creates them.
				InitializeComponent();
				mDialogProperties= new DrxUiDialogPropertiesData(this, this);
				mDialogProperties.setDialogControls(btnOK, btnCancel, btnHelp, mComboBoxFamily, mComboBoxType,
										mButtonLoad, mButtonDuplicate, mButtonRename, mButtonDelete,
										mDataGridView, false);
			}
			catch {
				// The caller never receives the instance when the constructor throws, so the
				// components already created are released here before the exception is rethrown.
				Dispose(true);
				throw;
			}
		}
		#endregion
		
		#region "Methods"
		private void mydispose() {
		}

		/// <summary>
		/// The finally block makes base.Dispose(true) run even if mydispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				try {
					mydispose();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
		
        /// <summary>
        /// Overrides <see cref="DrxUiDialog.subdialogClosed"/>
        /// </summary>
		public override void subdialogClosed(DrxUiDialog dlg, DialogResult res) {
			if(mDialogProperties!= null) {
				mDialogProperties.subdialogClosed(dlg, res);
			}
		}

        /// <summary>
        /// Overrides <see cref="DrxUiDialog.setDataToDialog"/>
        /// </summary>
		public override void setDataToDialog() {
			// mData is replaced only when the lookup returns a DrxDictionaryFamilyGroupData;
			// otherwise the previous mData stays in place for the helper to display.
			DrxDictionaryFamilyGroupData	firstDict= DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE") as DrxDictionaryFamilyGroupData;
			if(firstDict != null) {
				mData= firstDict;
			}
			if(mDialogProperties!= null) {
				mDialogProperties.setDataToDialog();
			}
			// Must follow the helper's setDataToDialog, because the Import button copies the
			// enabled state that the helper has just given the Duplicate button.
			btnImportFromTxt.Enabled= mButtonDuplicate.Enabled;

			DrxAreaCalculationOptionsData	areaCalculationOptionsData= DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
			if(areaCalculationOptionsData != null)
				areaCalculationOptionsData.setWorkingFamilyLoaded();
		}

        /// <summary>
        /// Overrides <see cref="DrxUiDialog.getDataFromDialog"/>
        /// </summary>
		public override void getDataFromDialog() {
			if(mDialogProperties != null) {
				mDialogProperties.getDataFromDialog();
			}
		}

        /// <summary>
        /// Overrides <see cref="DrxUiDialog.dialogShown"/>
        /// </summary>
		public override void dialogShown() {
			if(mDialogProperties!= null) {
				mDialogProperties.dialogShown();
			}
		}

        /// <summary>
        /// Overrides <see cref="DrxUiDialog.getHelpPage"/>
        /// </summary>
		public override void getHelpPage(ref string helpFileName, ref string helpPage) {
			// helpFileName is always overwritten, with null when the resource is missing; helpPage
			// is only set when a file name was found.
			if(DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase) is DrxResourceManager resman) {
				if((helpFileName= resman.getString("HELP_FILENAME")) != null) {
					helpPage= resman.getString("HELP_PAGE_ROOM_ASSIGNEMENT_EDIT");
				}
			}
		}

		public override void addControlsToWindowState() {
			if(mDialogProperties!= null) {
				mDialogProperties.addControlsToWindowState();
			}
		}

		#region Implementing DrxIDataPropertiesEditor
		public virtual ResultStatus getCurrentData(ref DrxIDataProperties data) {
			if(mDialogProperties!= null) {
				return mDialogProperties.getCurrentData(ref data);
			}
			// Without a helper, data is left untouched and success is still reported.
			return ResultStatus.kOk;
		}

		public virtual ResultStatus startSubdialog(Object value) {
			return ResultStatus.kOk;
		}

        // Handles property events:
        // - PropertyEvent.validate
        // - PropertyEvent.loadBegin
        // - PropertyEvent.loadEnd
		public virtual ResultStatus onPropertyEvent(Control ctrl, Object obj, PropertyEvent propEvent, ref Object result) {
			// Read once before the branches; the Load branch compares it with each room's assigned
			// type.
			string				currentType= mComboBoxType.Text;
			if(propEvent == PropertyEvent.kPropertyModified) {
			}
			else if(propEvent == PropertyEvent.kPropertyDialogButtonLoadClick) {
				// Load handling returns kOk (allow) when the family shown is not the working
				// family or when no room uses the selected type. It returns kFail when resources
				// or options are unavailable, and kTransactionAborted after warning the user that
				// a room already uses the type.
				bool			isProjectRoomAssignmentTypeCurrentlyActivated= false;
				String			translatedWorkingFamily;
				DrxResourceManager	resman;
				using(DrxElementSortedArray		allRoomsArray= new DrxElementSortedArray()) {
					if((resman= DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational)) == null) {
						return ResultStatus.kFail;
					}
					
					DrxAreaCalculationOptionsData areaCalculationOptionsData= DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
					if(areaCalculationOptionsData == null) {
						return ResultStatus.kFail;
					}
					// The working family's display name is a resource prefix followed by the
					// current family name; for example, prefix "P-" and family "F" give "P-F",
					// which must equal the family combo text exactly.
					translatedWorkingFamily= resman.getString("StrAreabookFamily") + areaCalculationOptionsData.CurrentFamilyRoomAssignmentType;
					// Any other family skips the project check and is allowed to load.
					if(!translatedWorkingFamily.Equals((String)mComboBoxFamily.Text)) {
						return ResultStatus.kOk;
					}
					
					// Browsing all rooms in the project to check the room assignment types actually applied
					DrxRoomManager.instance().getAllRoomsInProject(allRoomsArray);
					// Linear scan over the project's elements; non-room elements and rooms without
					// the parameter are skipped, and the scan stops at the first room whose
					// parameter string equals the selected type.
					foreach(Element currentElement in allRoomsArray) {
						if(currentElement is Autodesk.Revit.DB.Architecture.Room currentRoom) {
							Parameter currentParameter= currentRoom.get_Parameter((BuiltInParameter)ROOM_ASSIGNED_TYPE_PARAMETER_ID);
							if(currentParameter == null) {
								continue;
							}
							if(currentParameter.AsString() == currentType) {
								isProjectRoomAssignmentTypeCurrentlyActivated= true;
								break;
							}
						}
					}
					if(!isProjectRoomAssignmentTypeCurrentlyActivated) {
						return ResultStatus.kOk;
					}
					DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
					if (rm == null) {
						return ResultStatus.kFail;
					}
					DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), rm.getString("TaskDialog_Title_RoomAssignmentAlreadyApplied"), rm.getString("TaskDialog_Instr_RoomAssignmentAlreadyApplied"), TaskDialogButtons.kOk);
				}
				// Reached only after the warning, since every other path returns inside the using
				// block; the using block disposes the room array on each of those returns.
				return ResultStatus.kTransactionAborted;
			}
			else if(propEvent == PropertyEvent.kPropertyDialogButtonLoadClick) {
			}
			return ResultStatus.kOk;
		}

		public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr) {
			// Reports that there is no sub-data by clearing the output and returning kOk.
			dataArr= null;
			return ResultStatus.kOk;
		}
		#endregion
		#endregion

		#region Designer
		private void InitializeComponent() {
			components= new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources= new System.ComponentModel.ComponentResourceManager(typeof(DrxUiDialogPropertiesRoomAssignmentType));
			btnCancel= new System.Windows.Forms.Button();
			btnHelp= new System.Windows.Forms.Button();
			mDataGridView= new DrxUiPropertyListView();
			mButtonDelete= new System.Windows.Forms.Button();
			imageList= new System.Windows.Forms.ImageList(components);
			mButtonRename= new System.Windows.Forms.Button();
			mButtonDuplicate= new System.Windows.Forms.Button();
			mComboBoxType= new DrxUiComboBoxExtended();
			mLblType= new System.Windows.Forms.Label();
			mComboBoxFamily= new DrxUiComboBoxExtended();
			mLblFamily= new System.Windows.Forms.Label();
			mButtonLoad= new System.Windows.Forms.Button();
			btnImportFromTxt= new System.Windows.Forms.Button();
			toolTip= new System.Windows.Forms.ToolTip(components);
			btnOK= new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)mDataGridView).BeginInit();
			SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.DialogResult= System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Name= "btnCancel";
			btnCancel.UseVisualStyleBackColor= true;
			// 
			// btnHelp
			// 
			resources.ApplyResources(btnHelp, "btnHelp");
			btnHelp.Name= "btnHelp";
			btnHelp.UseVisualStyleBackColor= true;
			// 
			// mDataGridView
			// 
			resources.ApplyResources(mDataGridView, "mDataGridView");
			mDataGridView.ColumnHeadersHeightSizeMode= System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			mDataGridView.MessageWhenEmpty= "";
			mDataGridView.Name= "mDataGridView";
			mDataGridView.ShowChangedCells= false;
			mDataGridView.ShowMessageWhenEmpty= false;
			// 
			// mButtonDelete
			// 
			resources.ApplyResources(mButtonDelete, "mButtonDelete");
			mButtonDelete.ImageList= imageList;
			mButtonDelete.Name= "mButtonDelete";
			toolTip.SetToolTip(mButtonDelete, resources.GetString("mButtonDelete.ToolTip"));
			mButtonDelete.UseVisualStyleBackColor= true;
			// 
			// imageList
			// 
			imageList.ImageStream= (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList.ImageStream");
			imageList.TransparentColor= System.Drawing.Color.Transparent;
			imageList.Images.SetKeyName(0, "load");
			imageList.Images.SetKeyName(1, "duplicate");
			imageList.Images.SetKeyName(2, "rename");
			imageList.Images.SetKeyName(3, "delete");
			imageList.Images.SetKeyName(4, "item_load_text.png");
			// 
			// mButtonRename
			// 
			resources.ApplyResources(mButtonRename, "mButtonRename");
			mButtonRename.ImageList= imageList;
			mButtonRename.Name= "mButtonRename";
			toolTip.SetToolTip(mButtonRename, resources.GetString("mButtonRename.ToolTip"));
			mButtonRename.UseVisualStyleBackColor= true;
			// 
			// mButtonDuplicate
			// 
			resources.ApplyResources(mButtonDuplicate, "mButtonDuplicate");
			mButtonDuplicate.ImageList= imageList;
			mButtonDuplicate.Name= "mButtonDuplicate";
			toolTip.SetToolTip(mButtonDuplicate, resources.GetString("mButtonDuplicate.ToolTip"));
			mButtonDuplicate.UseVisualStyleBackColor= true;
			// 
			// mComboBoxType
			// 
			resources.ApplyResources(mComboBoxType, "mComboBoxType");
			mComboBoxType.DropDownStyle= System.Windows.Forms.ComboBoxStyle.DropDownList;
			mComboBoxType.FormattingEnabled= true;
			mComboBoxType.ImgList= null;
			mComboBoxType.Name= "mComboBoxType";
			mComboBoxType.OwnerDraw= false;
			mComboBoxType.Sorted= true;
			// 
			// mLblType
			// 
			resources.ApplyResources(mLblType, "mLblType");
			mLblType.Name= "mLblType";
			// 
			// mComboBoxFamily
			// 
			resources.ApplyResources(mComboBoxFamily, "mComboBoxFamily");
			mComboBoxFamily.DropDownStyle= System.Windows.Forms.ComboBoxStyle.DropDownList;
			mComboBoxFamily.FormattingEnabled= true;
			mComboBoxFamily.ImgList= null;
			mComboBoxFamily.Name= "mComboBoxFamily";
			mComboBoxFamily.OwnerDraw= false;
			// 
			// mLblFamily
			// 
			resources.ApplyResources(mLblFamily, "mLblFamily");
			mLblFamily.Name= "mLblFamily";
			// 
			// mButtonLoad
			// 
			resources.ApplyResources(mButtonLoad, "mButtonLoad");
			mButtonLoad.ImageList= imageList;
			mButtonLoad.Name= "mButtonLoad";
			mButtonLoad.Tag= "";
			toolTip.SetToolTip(mButtonLoad, resources.GetString("mButtonLoad.ToolTip"));
			mButtonLoad.UseVisualStyleBackColor= true;
			// 
			// btnImportFromTxt
			// 
			resources.ApplyResources(btnImportFromTxt, "btnImportFromTxt");
			btnImportFromTxt.ImageList= imageList;
			btnImportFromTxt.Name= "btnImportFromTxt";
			toolTip.SetToolTip(btnImportFromTxt, resources.GetString("btnImportFromTxt.ToolTip"));
			btnImportFromTxt.UseVisualStyleBackColor= true;
			btnImportFromTxt.Click+= new System.EventHandler(btnImportFromTxt_Click);
			// 
			// btnOK
			// 
			btnOK.DialogResult= System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(btnOK, "btnOK");
			btnOK.Name= "btnOK";
			btnOK.UseVisualStyleBackColor= true;
			btnOK.Click+= new System.EventHandler(OK_Click);
			// 
			// DrxUiDialogPropertiesRoomAssignmentType
			// 
			AcceptButton= btnOK;
			resources.ApplyResources(this, "$this");
			AutoScaleMode= System.Windows.Forms.AutoScaleMode.Font;
			CancelButton= btnCancel;
			Controls.Add(btnOK);
			Controls.Add(btnImportFromTxt);
			Controls.Add(mButtonLoad);
			Controls.Add(btnCancel);
			Controls.Add(btnHelp);
			Controls.Add(mButtonDelete);
			Controls.Add(mButtonRename);
			Controls.Add(mButtonDuplicate);
			Controls.Add(mComboBoxType);
			Controls.Add(mLblType);
			Controls.Add(mComboBoxFamily);
			Controls.Add(mLblFamily);
			Controls.Add(mDataGridView);
			MaximizeBox= false;
			MinimizeBox= false;
			Name= "DrxUiDialogPropertiesRoomAssignmentType";
			ShowIcon= false;
			ShowInTaskbar= false;
			((System.ComponentModel.ISupportInitialize)mDataGridView).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region Handlers
		private void btnImportFromTxt_Click(object sender, EventArgs e) {
			// The import runs only when the base resources load and mData is a
			// DrxDictionaryBaseData; otherwise the click does nothing.
			if(DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase) is DrxResourceManager resman && mData is DrxDictionaryBaseData dictionaryBaseData) {
				OpenFileDialog openFileDialog= new OpenFileDialog();
				if(openFileDialog != null)	{
					openFileDialog.Filter= resman.getString("OpenFile_Dialog_RoomAssignmentFilter") + " (*.txt)|*.txt";
					openFileDialog.CheckFileExists= true;
					openFileDialog.CheckPathExists= true;
					openFileDialog.Multiselect= false;
					if(openFileDialog.ShowDialog() == DialogResult.OK) {
						List<DrxDictionaryItemData> importedRoomCategoryDictionaryItemDatas= new List<DrxDictionaryItemData>();
						// A failed load and a file that yields no items both end in the same
						// invalid-file message.
						if(DrxManagerDeu.instance().loadRoomCategoriesFromFile(openFileDialog.FileName, importedRoomCategoryDictionaryItemDatas) == ResultStatus.kOk) {
							if(importedRoomCategoryDictionaryItemDatas.Count > 0) {
								// Consulted only for names that already exist, and such names
								// appear only after the conflict dialog has replaced this default.
								TaskDialogButtons	dialogResult= TaskDialogButtons.kOption1;
								int	nbConflict= 0;
								
								// Count the number of conflicts
								getDataFromDialog();
								// The getDataFromDialog call just before pushes the current
								// control values through the helper before the dictionary changes.
								// The selected type name is kept so it can be reselected after
								// setDataToDialog refills the combo box.
								string	sel= mComboBoxType.Text;
								
								// Holds the names taken in the type combo; renamed imports are
								// numbered against it, and it grows as items are added so that two
								// renamed imports cannot receive the same name.
								DrxArray		dictionaryItems= DrxUiManager.instance().convertFromComboListToArray(mComboBoxType.Items);
								// Each element is cast to DrxRoomCategoryDictionaryItemData by the
								// foreach; importing A, B and C when only B exists gives
								// nbConflict 1.
								foreach(DrxRoomCategoryDictionaryItemData drxCurrentRoomCategoryDictionaryItemData in importedRoomCategoryDictionaryItemDatas) {
									if(drxCurrentRoomCategoryDictionaryItemData == null) {
										continue;
									}
									if(dictionaryBaseData.getDictionaryItems().get(drxCurrentRoomCategoryDictionaryItemData.Name, -2) != null) {
										nbConflict++;
									}
								}
								
								// Ask the user for actions if some objects exist in the metric doc
								if(nbConflict > 0) {
									// The three command links map, in order, to kOption1
									// (override), kOption2 (rename) and kOption3 (keep existing),
									// with kOption3 as the default; choosing kClose abandons the
									// import before anything is added.
									dialogResult= DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(DrxUiManager.instance().getCurrentDialog(),
										resman.getString("TaskDialog_Title_ImportRoomAssignments_ConflictDetected"),
										String.Format(resman.getString("WARNING_ImportRoomAssignments_ConflictDetected"), nbConflict), null,
										TaskDialogButtons.kOption3, resman.getString("Task_Dialog_OverrideRoomAssignments"),
										resman.getString("Task_Dialog_RenameToUniqueRoomAssignments"), resman.getString("Task_Dialog_DoNotOverrideRoomAssignments"),
										null, TaskDialogButtons.kClose);
									if(dialogResult == TaskDialogButtons.kClose) {
										return;
									}
								}
								foreach(DrxRoomCategoryDictionaryItemData drxCurrentRoomCategoryDictionaryItemData in importedRoomCategoryDictionaryItemDatas) {
									if(drxCurrentRoomCategoryDictionaryItemData != null) {
										if(dictionaryBaseData.getDictionaryItems().get(drxCurrentRoomCategoryDictionaryItemData.Name, -2) != null) {
											switch(dialogResult) {
											case TaskDialogButtons.kOption1:
												// Removes the existing entry so that the addItem
												// below replaces it with the imported one.
												dictionaryBaseData.deleteItem(drxCurrentRoomCategoryDictionaryItemData.Name);
												break;
											case TaskDialogButtons.kOption2:
												// Renames the imported item to the next numbered
												// variant, starting at 2, that is not already in
												// dictionaryItems, and then adds it.
												drxCurrentRoomCategoryDictionaryItemData.Name= DrxUtilDb.getNextNumberedText(drxCurrentRoomCategoryDictionaryItemData.Name, dictionaryItems, 2);
												break;
											case TaskDialogButtons.kOption3:
												// Skips addItem, so the existing entry is kept and
												// the imported one is dropped.
												continue;
											}
										}
										dictionaryBaseData.addItem(drxCurrentRoomCategoryDictionaryItemData.Name, drxCurrentRoomCategoryDictionaryItemData);
										dictionaryItems.add(drxCurrentRoomCategoryDictionaryItemData.Name);
									}
								}
								
								// Reloading the dialog
								setDataToDialog();

								// Restore the selection
								mComboBoxType.Text= sel;
							}
							else {
								if(DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase) is DrxResourceManager rm) {
									DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), rm.getString("TaskDialog_Title_ImportRoomAssignments_InvalidFile"), rm.getString("TaskDialog_ImportRoomAssignments_InvalidFile"), TaskDialogButtons.kOk);
								}
							}
						}
						else {
							if(DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase) is DrxResourceManager rm) {
								DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(), rm.getString("TaskDialog_Title_ImportRoomAssignments_InvalidFile"), rm.getString("TaskDialog_ImportRoomAssignments_InvalidFile"), TaskDialogButtons.kOk);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For dictionary data, the grid's property arrays are written into the dictionary items,
		/// but only when the grid holds any; for other persistent data properties, the values are
		/// read through a properties context. The dialog closes with OK only when the status is kOk
		/// and otherwise stays open; if mData is neither kind, it closes without writing anything.
		/// </summary>
		private void OK_Click(object sender, EventArgs e) {
			ResultStatus			status= ResultStatus.kOk;
			object					data= mData;
			DrxDictionaryBaseData	dictionaryData= data as DrxDictionaryBaseData;
			DrxIPersistency			persistency= data as DrxIPersistency;
			if(dictionaryData != null) {
				DrxPropertyArrayArray	propertyArrays= mDataGridView.PropertyArrayArray;
				if(propertyArrays.size() > 0) {
					status= propertyArrays.getDataFromDialog(dictionaryData.getDictionaryItems());
				}
			}
			else if(persistency is DrxIDataProperties dataProperties) {
				using(DrxPropertiesContext context= new DrxPropertiesContext(mDataGridView.PropertyArrayArray)) {
					status= dataProperties.getDataFromDialog(context);
				}
			}
			if(status == ResultStatus.kOk) {
				DialogResult= DialogResult.OK;
				Close();
			}
		}
		#endregion
	}
}
