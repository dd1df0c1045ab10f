/*
 * Runs a two-list picker dialog in which the user moves strings from an available list into a
 * selected list and confirms the result. mDataFrom holds every candidate and mDataTo holds the
 * selection, both going in and coming out. setDataToDialog fills the selected list from mDataTo,
 * and updateFromList rebuilds the available list as mDataFrom minus whatever is already selected.
 * The add, remove and double-click handlers move items and then reselect the moved entries. The OK
 * handler writes the selected list back into mDataTo. Adding stops with a message once mMaxItems
 * would be exceeded.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
	public class RrxUiDialogElementSelectionBase : RrxUiDialog
	{
		/// <summary>
		/// Both arrays are owned by the dialog and disposed with it; mDataTo is read on entry and
		/// overwritten only when OK is clicked, so Cancel leaves it as it was.
		/// </summary>
		public readonly RrxArray mDataFrom = new RrxArray(), mDataTo = new RrxArray();
		/// <summary>
		/// A value of 0 or less means no limit, because checkLimitReached tests the count only when
		/// this is above 0.
		/// </summary>
		public int mMaxItems;
		
		private RrxUiInvisibleSplitContainer mSplitLists;
		private System.Windows.Forms.Button mButtonDel;
		private System.Windows.Forms.ListBox mListBoxFrom;
		private System.Windows.Forms.Label mLabelFrom;
		private System.Windows.Forms.ListBox mListBoxTo;
		private System.Windows.Forms.Label mLabelTo;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Help;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.ToolTip toolTipMessages;
		private System.Windows.Forms.Button mButtonAdd;
		private System.ComponentModel.IContainer components;
		
		public int MaxItems
		{
			set { mMaxItems = value; }
			get { return mMaxItems; }
		}
		#region Construction/Destruction
		/// <summary>
		/// Releases the designer component container, which owns the tooltip; Dispose calls it
		/// first.
		/// </summary>
		void dx() {
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region Overridable event-related methods
		/// <summary>
		/// The selected list must be filled before updateFromList runs, because that method skips
		/// every candidate already in the selected list; in the other order the available list
		/// would still show the chosen items.
		/// </summary>
		public override void setDataToDialog() {
			RrxArray dataTo = mDataTo;
			int max = dataTo.size();
			int n;
			for (n = 0; n < max; n++)
			{
				string message = dataTo.getAt(n) as string;
				if (message != null)
					mListBoxTo.Items.Add(message);
			}
			updateFromList();
			updateButtonState();
		}
		
		public override void getDataFromDialog() {
		}
		
		public override string getHelpContextId() {
			return null;
		}
		#endregion
		
		#region Windows Form Designer generated code
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RrxUiDialogElementSelectionBase));
			this.mSplitLists = new RrxUiInvisibleSplitContainer();
			this.mButtonDel = new System.Windows.Forms.Button();
			this.mButtonAdd = new System.Windows.Forms.Button();
			this.mListBoxFrom = new System.Windows.Forms.ListBox();
			this.mLabelFrom = new System.Windows.Forms.Label();
			this.mListBoxTo = new System.Windows.Forms.ListBox();
			this.mLabelTo = new System.Windows.Forms.Label();
			this.OK = new System.Windows.Forms.Button();
			this.Help = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.toolTipMessages = new System.Windows.Forms.ToolTip(this.components);
			this.mSplitLists.Panel1.SuspendLayout();
			this.mSplitLists.Panel2.SuspendLayout();
			this.mSplitLists.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSplitLists
			// 
			resources.ApplyResources(this.mSplitLists, "mSplitLists");
			this.mSplitLists.Name = "mSplitLists";
			// 
			// mSplitLists.Panel1
			// 
			this.mSplitLists.Panel1.Controls.Add(this.mButtonDel);
			this.mSplitLists.Panel1.Controls.Add(this.mButtonAdd);
			this.mSplitLists.Panel1.Controls.Add(this.mListBoxFrom);
			this.mSplitLists.Panel1.Controls.Add(this.mLabelFrom);
			// 
			// mSplitLists.Panel2
			// 
			this.mSplitLists.Panel2.Controls.Add(this.mListBoxTo);
			this.mSplitLists.Panel2.Controls.Add(this.mLabelTo);
			this.mSplitLists.TabStop = false;
			// 
			// mButtonDel
			// 
			resources.ApplyResources(this.mButtonDel, "mButtonDel");
			this.mButtonDel.Name = "mButtonDel";
			this.toolTipMessages.SetToolTip(this.mButtonDel, resources.GetString("mButtonDel.ToolTip"));
			this.mButtonDel.UseVisualStyleBackColor = true;
			this.mButtonDel.Click += new System.EventHandler(this.mButtonDel_Click);
			// 
			// mButtonAdd
			// 
			resources.ApplyResources(this.mButtonAdd, "mButtonAdd");
			this.mButtonAdd.Name = "mButtonAdd";
			this.toolTipMessages.SetToolTip(this.mButtonAdd, resources.GetString("mButtonAdd.ToolTip"));
			this.mButtonAdd.UseVisualStyleBackColor = true;
			this.mButtonAdd.Click += new System.EventHandler(this.mButtonAdd_Click);
			// 
			// mListBoxFrom
			// 
			resources.ApplyResources(this.mListBoxFrom, "mListBoxFrom");
			this.mListBoxFrom.FormattingEnabled = true;
			this.mListBoxFrom.Name = "mListBoxFrom";
			this.mListBoxFrom.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListBoxFrom.Sorted = true;
			this.mListBoxFrom.DoubleClick += new System.EventHandler(this.mListBoxFrom_DoubleClick);
			// 
			// mLabelFrom
			// 
			resources.ApplyResources(this.mLabelFrom, "mLabelFrom");
			this.mLabelFrom.Name = "mLabelFrom";
			// 
			// mListBoxTo
			// 
			resources.ApplyResources(this.mListBoxTo, "mListBoxTo");
			this.mListBoxTo.FormattingEnabled = true;
			this.mListBoxTo.Name = "mListBoxTo";
			this.mListBoxTo.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListBoxTo.Sorted = true;
			this.mListBoxTo.DoubleClick += new System.EventHandler(this.mListBoxTo_DoubleClick);
			// 
			// mLabelTo
			// 
			resources.ApplyResources(this.mLabelTo, "mLabelTo");
			this.mLabelTo.Name = "mLabelTo";
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.mButtonOK_Click);
			// 
			// Help
			// 
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// RrxUiDialogElementSelectionBase
			// 
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Help);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.mSplitLists);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RrxUiDialogElementSelectionBase";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.mSplitLists.Panel1.ResumeLayout(false);
			this.mSplitLists.Panel1.PerformLayout();
			this.mSplitLists.Panel2.ResumeLayout(false);
			this.mSplitLists.Panel2.PerformLayout();
			this.mSplitLists.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		private void mButtonAdd_Click(object sender, System.EventArgs e) {
			RrxArray newItems;
			// checkLimitReached returns before BeginUpdate, so a blocked add never leaves a list
			// with its redraw suspended.
			if(mListBoxFrom.SelectedIndices.Count <= 0){GC.KeepAlive(this);return ;}
			using (newItems = new RrxArray()){
				if(checkLimitReached()){return ;}
				mListBoxTo.BeginUpdate();
				mListBoxFrom.BeginUpdate();
				// Entries already in the selected list are skipped, so a string is added at most
				// once even when it appears in mDataFrom more than once.
				for (int i = mListBoxFrom.SelectedIndices.Count - 1; i >= 0; i--)
				{
					int index = mListBoxFrom.SelectedIndices[i];
					string s = mListBoxFrom.Items[index] as string;
					if (s != null && !mListBoxTo.Items.Contains(s))
					{
						// will not add duplicate
						mListBoxTo.Items.Add(s);
						newItems.add(s);
					}
				}
				// Rebuilding the available list clears it, which drops its old selection; the new
				// items are then selected in the selected list.
				updateFromList();
				selectItemsInListBox(mListBoxTo, newItems);
				updateButtonState();
				mListBoxTo.EndUpdate();
				mListBoxFrom.EndUpdate();
				mListBoxTo.Refresh();
			}
			GC.KeepAlive(this);
		}
		
		private void mButtonDel_Click(object sender, System.EventArgs e) {
			if(mListBoxTo.SelectedIndices.Count <= 0) {GC.KeepAlive(this);return ;}
			using (RrxArray removedItems = new RrxArray()){
				mListBoxTo.BeginUpdate();
				mListBoxFrom.BeginUpdate();
				// The loop walks selected indices from highest to lowest so that each RemoveAt
				// leaves the lower indices still to be read unshifted.
				for (int i = mListBoxTo.SelectedIndices.Count - 1; i >= 0; i--) {
					int index = mListBoxTo.SelectedIndices[i];
					string s = mListBoxTo.Items[index] as string;
					if (s != null) {
						mListBoxTo.Items.RemoveAt(index);
						removedItems.add(s);
					}
				}
				updateFromList();
				selectItemsInListBox(mListBoxFrom, removedItems);
				updateButtonState();
				mListBoxTo.EndUpdate();
				mListBoxFrom.EndUpdate();
				mListBoxTo.Refresh();
			}
			GC.KeepAlive(this);
		}
		
		private void mButtonOK_Click(object sender, System.EventArgs e) {
			// The list's contents replace mDataTo entirely; because the list is sorted, mDataTo
			// comes back in alphabetical order rather than input order.
			mDataTo.removeAll();
			int max = mListBoxTo.Items.Count;
			int n;
			for (n = 0; n < max; n++) {
				string message = mListBoxTo.Items[n] as string;
				if (message != null)
					mDataTo.add(message);
			}
			GC.KeepAlive(this);
		}
		
		private void mListBoxFrom_DoubleClick(object sender, System.EventArgs e) {
			using (RrxArray newItems = new RrxArray()){
				if (checkLimitReached()) {return ;}
				if(mListBoxFrom.SelectedItem != null){
					string s = mListBoxFrom.SelectedItem as string;
					if (s == null){GC.KeepAlive(this);return ;}
					if(!mListBoxTo.Items.Contains(s)){
						mListBoxTo.Items.Add(s);
						newItems.add(s);
					}
				}
				updateFromList();
				selectItemsInListBox(mListBoxTo, newItems);
				updateButtonState();
				mListBoxTo.Refresh();
			}
			GC.KeepAlive(this);
		}
		
		private void mListBoxTo_DoubleClick(object sender, System.EventArgs e) {
			RrxArray newItems;
			using(newItems = new RrxArray()){
				if (mListBoxTo.SelectedItem != null){
					string s = mListBoxTo.SelectedItem as string;
					if (s == null){GC.KeepAlive(this);return;}
					
					mListBoxTo.Items.Remove(mListBoxTo.SelectedItem);
					newItems.add(s);
				}
				updateFromList();
				selectItemsInListBox(mListBoxFrom, newItems);
				updateButtonState();
				mListBoxTo.Refresh();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// The available list is cleared and refilled from mDataFrom on every move, so the two
		/// lists never share a string.
		/// </summary>
		private void updateFromList() {
			RrxArray dataFrom = mDataFrom;
			int max = dataFrom.size();
			mListBoxFrom.Items.Clear();
			int n;
			for (n = 0; n < max; n++) {
				string message = dataFrom.getAt(n) as string;
				if (message != null && !mListBoxTo.Items.Contains(message))
					mListBoxFrom.Items.Add(message);
			}
			mListBoxFrom.Refresh();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears any earlier selection, then looks up each string by exact text, because sorting
		/// means an item's position is known only after it is inserted.
		/// </summary>
		private void selectItemsInListBox(ListBox listBox, RrxArray items)
		{
			if (listBox != null && items != null)
			{
				int itemsSize = items.size();
				listBox.BeginUpdate();
				listBox.SelectedIndices.Clear();
				for (int i = itemsSize - 1; i >= 0; i--)
				{
					String item = items.getAt(i) as String;
					if (item != null)
					{
						int index = listBox.FindStringExact(item);
						listBox.SelectedIndices.Add(index);
					}
					
				}
				listBox.EndUpdate();
				listBox.Refresh();
			}
			GC.KeepAlive(this);
		}

		private void updateButtonState()
		{
			// The buttons depend only on whether each list has entries, not on whether anything is
			// selected; the handlers return early when nothing is selected.
			this.mButtonDel.Enabled = (this.mListBoxTo.Items.Count > 0);
			this.mButtonAdd.Enabled = (this.mListBoxFrom.Items.Count > 0);
			GC.KeepAlive(this);
		}
		
		private bool checkLimitReached() {
			// The count assumes every selected candidate is added. For example, with mMaxItems 4,
			// three items already selected and two candidates highlighted, 3 + 2 = 5 > 4 blocks
			// the whole add.
			if (this.mListBoxTo.Items.Count + this.mListBoxFrom.SelectedIndices.Count > this.mMaxItems && this.mMaxItems > 0) {
				RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi, Assembly.GetExecutingAssembly());
				// Without a resource manager the add is still blocked, only silently.
				if (resourceManager == null) {GC.KeepAlive(this);return true;}
				
				string title; // title for task dialog
				string instruction; // instruction for task dialog, gets main content
				
				instruction = string.Format(resourceManager.getString("TaskDialog_TooManyMaterials_Instr"), this.mMaxItems.ToString());
				title = resourceManager.getString("TaskDialog_TooManyMaterials_Title");

				RrxUiManagerBase.instanceBase().showTaskDialog_Instruction(RrxUiManagerBase.instanceBase().getCurrentDialog(), title, instruction, TaskDialogButtons.kOk);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
		
		private void initData(string sTitle, string sTitleAll, string sTitleSel) {
			// Resets the limit to none; a null argument keeps the text that was set from the
			// resources.
			mMaxItems = 0;
			if (sTitle != null)
			{
				//set window title
				this.Text = sTitle;
			}
			if (sTitleAll != null)
			{
				//set all selection prompt
				mLabelFrom.Text = sTitleAll;
			}
			if (sTitleSel != null)
			{
				//set current selection prompt
				mLabelTo.Text = sTitleSel;
			}
			GC.KeepAlive(this);
		}
		#endregion
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Each step sits in a finally so that both data arrays are still disposed if the
			// component cleanup or the base disposal throws.
			if( disposing ) {
				try {
					this.dx();
				} finally {
					try {
						base.Dispose(true);
					} finally {
						try {
							mDataTo.Dispose();
						} finally {
							mDataFrom.Dispose();
						}
					}
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
