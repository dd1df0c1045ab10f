/*
 * Windows Forms dialog in which the user types a quantity id and has Revit select the element that
 * owns it. The Show and OK buttons both call selectElementByQid, which parses the text and asks
 * the quantity id manager for the owning element. It then replaces the current selection with that
 * element, and zooms to it when the zoom box is ticked. A failure shows a not-found task dialog.
 * Most property-editor members return kOk or an empty value without further work.
 */
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
	public partial class BrxUiDialogSelectElementByQID : BrxUiDialog, BrxIDataPropertiesEditor
	{
		protected Button Cancel;

		protected Button OK;

		protected Button Help;

		protected TextBox textBoxQID;

		protected Label lblDesc;

		protected Button btnShow;

		private CheckBox chkAllowZoom;

		private IContainer components;

		private ElementArray mElements;

		/// <summary>
		/// Hides the base highlight context; doHighlight passes this one whatever object it is
		/// given, and Dispose disposes it last.
		/// </summary>
		private readonly new BrxHighlightContext mHighlightContext = new BrxHighlightContext();

		/// <summary>
		/// The dialog that selects the element of a typed quantity id.
		/// </summary>
		public BrxUiDialogSelectElementByQID(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
			: base("DialogSelectElementByQID", prompt, helpExecutor)
		{
			InitializeComponent();
		}

		private void Destructor()
		{
		}

		public override void doHighlight(object obj)
		{
			base.doHighlight(this.mHighlightContext);
		}

		public override void doSelection()
		{
		}

		public override void subdialogClosed(BrxUiDialog dlg, DialogResult res)
		{
		}

		public override void dialogClosed()
		{
			base.dialogClosed();
		}

		public override void setDataToDialog()
		{
		}

		public override void getDataFromDialog()
		{
		}

		public override void dialogShown()
		{
		}

		public override string getHelpContextId()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (resourceManager == null)
			{
				return null;
			}
			return resourceManager.getString("Help_SelectElementByQID");
		}

		public override void addControlsToWindowState()
		{
			this.mWindowState.AddControlForAutoSave(this.chkAllowZoom);
		}

		public override BrxArray getDataArray()
		{
			return new BrxArray(false, false, -1);
		}

		public virtual ResultStatus getCurrentData(ref BrxIDataProperties data)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus startSubdialog(object value)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus getSubDataArray(BrxIDataProperties data, ref BrxArray dataArr)
		{
			dataArr = null;
			return ResultStatus.kOk;
		}

		public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
		{
			return null;
		}

		public void setElementSet(ElementArray elements)
		{
			this.mElements = elements;
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BrxUiDialogSelectElementByQID));
			this.Cancel = new Button();
			this.OK = new Button();
			this.Help = new Button();
			this.textBoxQID = new TextBox();
			this.lblDesc = new Label();
			this.btnShow = new Button();
			this.chkAllowZoom = new CheckBox();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new EventHandler(this.OK_Click);
			componentResourceManager.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.textBoxQID, "textBoxQID");
			this.textBoxQID.Name = "textBoxQID";
			componentResourceManager.ApplyResources(this.lblDesc, "lblDesc");
			this.lblDesc.Name = "lblDesc";
			componentResourceManager.ApplyResources(this.btnShow, "btnShow");
			this.btnShow.Name = "btnShow";
			this.btnShow.UseVisualStyleBackColor = true;
			this.btnShow.Click += new EventHandler(this.btnShow_Click);
			componentResourceManager.ApplyResources(this.chkAllowZoom, "chkAllowZoom");
			this.chkAllowZoom.Name = "chkAllowZoom";
			this.chkAllowZoom.UseVisualStyleBackColor = true;
			base.AcceptButton = this.OK;
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.Cancel;
			base.Controls.Add(this.chkAllowZoom);
			base.Controls.Add(this.btnShow);
			base.Controls.Add(this.lblDesc);
			base.Controls.Add(this.textBoxQID);
			base.Controls.Add(this.Cancel);
			base.Controls.Add(this.OK);
			base.Controls.Add(this.Help);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "BrxUiDialogSelectElementByQID";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.KeyUp += new KeyEventHandler(this.BrxUiDialogSelectElementByQID_KeyUp);
			base.ResumeLayout(false);
			base.PerformLayout();
			this.buttonsAlignment();
		}

		/// <summary>
		/// Selects the element that owns the quantity id typed in the box, and shows it when
		/// zooming is allowed; false when the text is no id or no element owns it.
		/// </summary>
		private bool selectElementByQid()
		{
			int qid;
			// Surrounding spaces are trimmed, so " 42 " reads as 42; text that is not an integer,
			// or that lies outside the int range, fails here.
			if (!int.TryParse(this.textBoxQID.Text.Trim(), out qid))
			{
				return false;
			}
			Element element = null;
			// Both a non-kOk status and a null element count as not found.
			if (BrxBbiQuantityIdManager.instance().getOwningElementFromId(qid, ref element) != ResultStatus.kOk || element == null)
			{
				return false;
			}
			Autodesk.Revit.UI.UIDocument uiDocument = BrxContext.currentContext().uiDocument();
			if (uiDocument == null)
			{
				return false;
			}
			// The selection is replaced by the single element rather than added to.
			uiDocument.Selection.SetElementIds(new ElementId[] { element.Id });
			if (this.chkAllowZoom.Checked)
			{
				uiDocument.ShowElements(element.Id);
			}
			return true;
		}

		/// <summary>
		/// Tells the user that no element has the quantity id typed in the box.
		/// </summary>
		private void showQidNotFound()
		{
			BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
			if (resourceManager == null)
			{
				return;
			}
			// The trimmed text fills the message's format placeholder; with no base UI resources,
			// no message is shown.
			BrxUiManager.instance().showTaskDialog_Instruction(this, this.Text, string.Format(resourceManager.getString("TaskDialog_SelectElementByQID_NotFound"), this.textBoxQID.Text.Trim()), TaskDialogButtons.kOk);
		}

		private void btnShow_Click(object sender, EventArgs e)
		{
			if (!this.selectElementByQid())
			{
				this.showQidNotFound();
			}
		}

		private void OK_Click(object sender, EventArgs e)
		{
			// OK carries DialogResult.OK, so the dialog closes after this handler even when
			// nothing was found, whereas Show leaves it open for another try.
			if (!this.selectElementByQid())
			{
				this.showQidNotFound();
			}
		}

		private void buttonsAlignment()
		{
			Rectangle clientRectangle = base.ClientRectangle;
			// Centres the buttons vertically between the text box and the bottom of the client
			// area: with the box ending at 40, the client bottom at 100 and buttons 24 high, the
			// top is 140 / 2 - 12 = 58.
			int num = (this.textBoxQID.Bottom + clientRectangle.Bottom) / 2 - this.Cancel.Height / 2;
			this.Cancel.Top = num;
			this.OK.Top = num;
			this.btnShow.Top = num;
			this.Help.Top = num;
		}

		private void BrxUiDialogSelectElementByQID_KeyUp(object sender, KeyEventArgs e)
		{
			// A key-up with KeyValue 112 that reaches this handler acts as a click on Help.
			if (e.KeyValue == 112)
			{
				this.Help.PerformClick();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Each step runs in a finally, so the base form and the highlight context are
				// disposed even if an earlier step throws.
				try
				{
					this.Destructor();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						((IDisposable)this.mHighlightContext).Dispose();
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
