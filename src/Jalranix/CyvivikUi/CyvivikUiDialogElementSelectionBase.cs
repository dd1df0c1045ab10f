/*
 * Lets the user move strings between two sorted list boxes. setDataToDialog fills the right list
 * from mDataTo and then derives the left list from mDataFrom. Each add, remove or double click
 * does the same three steps: it changes the right list, rebuilds the left list with
 * updateFromList, reselects the moved strings in the list they landed in, and refreshes the
 * buttons. Dispose frees both arrays.
 */
using System;
using System.Windows.Forms;

using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.CyvivikUi
{
	/// <summary>
	/// Two-list picker: mDataFrom holds every candidate, mDataTo the picked strings; the left list
	/// always shows mDataFrom minus what the right list already holds. OK writes the right list
	/// back into mDataTo.
	/// </summary>
	public class CyvivikUiDialogElementSelectionBase : BrxUiDialog
	{
		/// <summary>
		/// Created in the constructor and disposed with the form. setDataToDialog reads both, so
		/// both must be filled before it runs.
		/// </summary>
		public readonly BrxArray mDataFrom, mDataTo;

		private SplitContainer mSplitLists;
		private System.Windows.Forms.Button mButtonDel;
		private System.Windows.Forms.ListBox mListBoxFrom;
		private System.Windows.Forms.Label mLabelFrom;
		private System.Windows.Forms.ListBox mListBoxTo;
		private System.Windows.Forms.Label mLabelTo;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.ToolTip toolTipMessages;
		private System.Windows.Forms.Button mButtonAdd;
		private System.ComponentModel.IContainer components;

		public CyvivikUiDialogElementSelectionBase()
		{
			mDataFrom = new BrxArray();
			mDataTo = new BrxArray();
			InitializeComponent();
			initValidation(OK, Cancel, null);
		}

		public override void setDataToDialog()
		{
			// The right list has to be filled before updateFromList runs, because the left list is
			// computed as mDataFrom minus the right list's items.
			for (int n = 0; n < mDataTo.size(); n++)
			{
				string message = mDataTo.getAt(n) as string;
				if (message != null)
					mListBoxTo.Items.Add(message);
			}
			updateFromList();
			updateButtonState();
		}

		/// <summary>
		/// Left empty: the results are written back in mButtonOK_Click instead.
		/// </summary>
		public override void getDataFromDialog()
		{
		}

		private new void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyvivikUiDialogElementSelectionBase));
			this.mSplitLists = new SplitContainer();
			this.mButtonDel = new System.Windows.Forms.Button();
			this.mButtonAdd = new System.Windows.Forms.Button();
			this.mListBoxFrom = new System.Windows.Forms.ListBox();
			this.mLabelFrom = new System.Windows.Forms.Label();
			this.mListBoxTo = new System.Windows.Forms.ListBox();
			this.mLabelTo = new System.Windows.Forms.Label();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.toolTipMessages = new System.Windows.Forms.ToolTip(this.components);
			this.mSplitLists.Panel1.SuspendLayout();
			this.mSplitLists.Panel2.SuspendLayout();
			this.mSplitLists.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.mSplitLists, "mSplitLists");
			this.mSplitLists.Name = "mSplitLists";
			this.mSplitLists.Panel1.Controls.Add(this.mButtonDel);
			this.mSplitLists.Panel1.Controls.Add(this.mButtonAdd);
			this.mSplitLists.Panel1.Controls.Add(this.mListBoxFrom);
			this.mSplitLists.Panel1.Controls.Add(this.mLabelFrom);
			this.mSplitLists.Panel2.Controls.Add(this.mListBoxTo);
			this.mSplitLists.Panel2.Controls.Add(this.mLabelTo);
			this.mSplitLists.TabStop = false;
			resources.ApplyResources(this.mButtonDel, "mButtonDel");
			this.mButtonDel.Name = "mButtonDel";
			this.toolTipMessages.SetToolTip(this.mButtonDel, resources.GetString("mButtonDel.ToolTip"));
			this.mButtonDel.UseVisualStyleBackColor = true;
			this.mButtonDel.Click += new System.EventHandler(this.mButtonDel_Click);
			resources.ApplyResources(this.mButtonAdd, "mButtonAdd");
			this.mButtonAdd.Name = "mButtonAdd";
			this.toolTipMessages.SetToolTip(this.mButtonAdd, resources.GetString("mButtonAdd.ToolTip"));
			this.mButtonAdd.UseVisualStyleBackColor = true;
			this.mButtonAdd.Click += new System.EventHandler(this.mButtonAdd_Click);
			resources.ApplyResources(this.mListBoxFrom, "mListBoxFrom");
			this.mListBoxFrom.FormattingEnabled = true;
			this.mListBoxFrom.Name = "mListBoxFrom";
			this.mListBoxFrom.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListBoxFrom.Sorted = true;
			this.mListBoxFrom.DoubleClick += new System.EventHandler(this.mListBoxFrom_DoubleClick);
			resources.ApplyResources(this.mLabelFrom, "mLabelFrom");
			this.mLabelFrom.Name = "mLabelFrom";
			resources.ApplyResources(this.mListBoxTo, "mListBoxTo");
			this.mListBoxTo.FormattingEnabled = true;
			this.mListBoxTo.Name = "mListBoxTo";
			this.mListBoxTo.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListBoxTo.Sorted = true;
			this.mListBoxTo.DoubleClick += new System.EventHandler(this.mListBoxTo_DoubleClick);
			resources.ApplyResources(this.mLabelTo, "mLabelTo");
			this.mLabelTo.Name = "mLabelTo";
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.mButtonOK_Click);
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.mSplitLists);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CyvivikUiDialogElementSelectionBase";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.mSplitLists.Panel1.ResumeLayout(false);
			this.mSplitLists.Panel1.PerformLayout();
			this.mSplitLists.Panel2.ResumeLayout(false);
			this.mSplitLists.Panel2.PerformLayout();
			this.mSplitLists.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void mButtonAdd_Click(object sender, System.EventArgs e)
		{
			// No selection means nothing to add.
			if (mListBoxFrom.SelectedIndices.Count <= 0)
				return;
			using (BrxArray newItems = new BrxArray())
			{
				mListBoxTo.BeginUpdate();
				mListBoxFrom.BeginUpdate();
				// The left list is not touched inside this loop, so its SelectedIndices stay
				// valid; the added strings leave the left list only when updateFromList runs
				// afterwards.
				for (int i = mListBoxFrom.SelectedIndices.Count - 1; i >= 0; i--)
				{
					string s = mListBoxFrom.Items[mListBoxFrom.SelectedIndices[i]] as string;
					if (s != null && !mListBoxTo.Items.Contains(s))
					{
						// will not add duplicate
						mListBoxTo.Items.Add(s);
						newItems.add(s);
					}
				}
				// updateFromList clears and refills the left list, which drops its selection, so
				// the moved strings are then selected in the right list to show what was added.
				updateFromList();
				selectItemsInListBox(mListBoxTo, newItems);
				updateButtonState();
				mListBoxTo.EndUpdate();
				mListBoxFrom.EndUpdate();
			}
		}

		private void mButtonDel_Click(object sender, System.EventArgs e)
		{
			if (mListBoxTo.SelectedIndices.Count <= 0)
				return;
			using (BrxArray removedItems = new BrxArray())
			{
				mListBoxTo.BeginUpdate();
				mListBoxFrom.BeginUpdate();
				// From the highest selected index down, so RemoveAt does not shift the indices
				// still to be visited.
				for (int i = mListBoxTo.SelectedIndices.Count - 1; i >= 0; i--)
				{
					int index = mListBoxTo.SelectedIndices[i];
					string s = mListBoxTo.Items[index] as string;
					if (s != null)
					{
						mListBoxTo.Items.RemoveAt(index);
						removedItems.add(s);
					}
				}
				updateFromList();
				selectItemsInListBox(mListBoxFrom, removedItems);
				updateButtonState();
				mListBoxTo.EndUpdate();
				mListBoxFrom.EndUpdate();
			}
		}

		private void mButtonOK_Click(object sender, System.EventArgs e)
		{
			// mDataTo is replaced by the right list's items; Cancel leaves it untouched.
			mDataTo.removeAll();
			for (int n = 0; n < mListBoxTo.Items.Count; n++)
			{
				string message = mListBoxTo.Items[n] as string;
				if (message != null)
					mDataTo.add(message);
			}
		}

		/// <summary>
		/// Only SelectedItem is moved, even when several items are selected. With no selection the
		/// lists are still rebuilt.
		/// </summary>
		private void mListBoxFrom_DoubleClick(object sender, System.EventArgs e)
		{
			using (BrxArray newItems = new BrxArray())
			{
				string s = mListBoxFrom.SelectedItem as string;
				if (s != null && !mListBoxTo.Items.Contains(s))
				{
					mListBoxTo.Items.Add(s);
					newItems.add(s);
				}
				updateFromList();
				selectItemsInListBox(mListBoxTo, newItems);
				updateButtonState();
			}
		}

		private void mListBoxTo_DoubleClick(object sender, System.EventArgs e)
		{
			using (BrxArray newItems = new BrxArray())
			{
				string s = mListBoxTo.SelectedItem as string;
				if (s != null)
				{
					mListBoxTo.Items.Remove(s);
					newItems.add(s);
				}
				updateFromList();
				selectItemsInListBox(mListBoxFrom, newItems);
				updateButtonState();
			}
		}

		/// <summary>
		/// Always rebuilt from mDataFrom, never from what was removed on the right. Example: if the
		/// right list holds "B" and mDataFrom lacks it, removing "B" makes it vanish from both
		/// lists.
		/// </summary>
		private void updateFromList()
		{
			mListBoxFrom.Items.Clear();
			for (int n = 0; n < mDataFrom.size(); n++)
			{
				string message = mDataFrom.getAt(n) as string;
				if (message != null && !mListBoxTo.Items.Contains(message))
					mListBoxFrom.Items.Add(message);
			}
		}

		private void selectItemsInListBox(ListBox listBox, BrxArray items)
		{
			listBox.BeginUpdate();
			listBox.SelectedIndices.Clear();
			for (int i = items.size() - 1; i >= 0; i--)
			{
				string item = items.getAt(i) as string;
				if (item != null)
				{
					// Lists are sorted, so positions come from an exact text match.
					int index = listBox.FindStringExact(item);
					if (index >= 0)
						listBox.SelectedIndices.Add(index);
				}
			}
			listBox.EndUpdate();
		}

		private void updateButtonState()
		{
			// Enabled by whether a list has items, not by whether anything is selected; the click
			// handlers return when nothing is selected.
			this.mButtonDel.Enabled = (this.mListBoxTo.Items.Count > 0);
			this.mButtonAdd.Enabled = (this.mListBoxFrom.Items.Count > 0);
		}

		/// <summary>
		/// This form owns both arrays; they are disposed even if the base dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
						components.Dispose();
					base.Dispose(true);
				}
				finally
				{
					try
					{
						// The inner finally makes sure mDataFrom is disposed even if disposing
						// mDataTo throws.
						mDataTo.Dispose();
					}
					finally
					{
						mDataFrom.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
