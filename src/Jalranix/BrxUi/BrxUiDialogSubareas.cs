using System;
using System.Windows.Forms;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// Lists the subareas behind one summarized quantity of the results dialog: one row per
	/// subarea of Data, read only. The results dialog hands it its highlight settings and the
	/// prototype of the summarized data.
	/// </summary>
	public class BrxUiDialogSubareas : BrxUiDialog
	{
		/// <summary>
		/// Grid, buttons and layout are built in InitializeComponent, so they exist before
		/// initValidation runs in the constructor.
		/// </summary>
		private DataGridView mGridSubareas;
		private Button btnOk;
		private Button btnHelp;

		private BrxUiDialog mDialogParent = null;
		private bool mbShowGridOverrideDifferentColor = false;
		private HighlightIsolateMethod mHighlightIsolateMethod = HighlightIsolateMethod.kUndefined;
		private HighlightMethod mHighlightMethod = HighlightMethod.kUndefined;
		private string msUseView = null;
		private BrxQuantityData mWorkWithData = null;

		public BrxUiDialogSubareas(BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
			: base("DialogSubareas", prompt, helpExecutor)
		{
			InitializeComponent();
			// btnOk is passed in both button roles and is also the form's AcceptButton and
			// CancelButton, so Escape closes the dialog with OK as well.
			initValidation(btnOk, btnOk, btnHelp);
		}

		public BrxUiDialog DialogParent
		{
			get { return mDialogParent; }
			set { mDialogParent = value; }
		}

		public bool ShowGridOverrideDifferentColor
		{
			get { return mbShowGridOverrideDifferentColor; }
			set { mbShowGridOverrideDifferentColor = value; }
		}

		public HighlightIsolateMethod HighlightIsolateMethod
		{
			get { return mHighlightIsolateMethod; }
			set { mHighlightIsolateMethod = value; }
		}

		public HighlightMethod HighlightMethod
		{
			get { return mHighlightMethod; }
			set { mHighlightMethod = value; }
		}

		public string UseView
		{
			get { return msUseView; }
			set { msUseView = value; }
		}

		public BrxQuantityData WorkWithData
		{
			get { return mWorkWithData; }
			set { mWorkWithData = value; }
		}

		public override string getHelpContextId()
		{
			return "HID_BRX_CALCULATION_TYPE_RESULTS_SUBAREAS";
		}

		/// <summary>
		/// One row per subarea: its name and its quantity id, when it is quantity data.
		/// </summary>
		public override void setDataToDialog()
		{
			mGridSubareas.Rows.Clear();
			// Rows are cleared first, so Data that is not a BrxArray leaves an empty grid rather
			// than an earlier list.
			BrxArray subareas = Data as BrxArray;
			if (subareas == null)
				return;
			for (int i = 0; i < subareas.size(); i++)
			{
				object subarea = subareas.getAt(i);
				if (subarea == null)
					continue;
				BrxQuantityData quantityData = subarea as BrxQuantityData;
				// The Type column stays blank for subareas that are not quantity data. Null
				// entries get no row.
				mGridSubareas.Rows.Add(subarea.ToString(), quantityData != null ? quantityData.getDataType().ToString() : "");
			}
		}

		public override void dialogShown()
		{
			// The grid is refilled on every show, so Data assigned after construction is picked
			// up.
			setDataToDialog();
		}

		private void InitializeComponent()
		{
			mGridSubareas = new DataGridView();
			btnOk = new Button();
			btnHelp = new Button();
			((System.ComponentModel.ISupportInitialize)mGridSubareas).BeginInit();
			SuspendLayout();
			mGridSubareas.AllowUserToAddRows = false;
			mGridSubareas.AllowUserToDeleteRows = false;
			mGridSubareas.ReadOnly = true;
			mGridSubareas.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mGridSubareas.Location = new System.Drawing.Point(12, 12);
			mGridSubareas.Size = new System.Drawing.Size(460, 300);
			mGridSubareas.Columns.Add("Subarea", "Subarea");
			mGridSubareas.Columns.Add("Type", "Type");
			btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new System.Drawing.Point(316, 324);
			btnOk.Size = new System.Drawing.Size(75, 23);
			btnOk.Text = "OK";
			btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnHelp.Location = new System.Drawing.Point(397, 324);
			btnHelp.Size = new System.Drawing.Size(75, 23);
			btnHelp.Text = "?";
			AcceptButton = btnOk;
			CancelButton = btnOk;
			ClientSize = new System.Drawing.Size(484, 359);
			Controls.Add(mGridSubareas);
			Controls.Add(btnOk);
			Controls.Add(btnHelp);
			StartPosition = FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)mGridSubareas).EndInit();
			ResumeLayout(false);
		}
	}
}
