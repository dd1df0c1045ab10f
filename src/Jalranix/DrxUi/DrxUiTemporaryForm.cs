using System;
using System.Windows.Forms;

namespace Jalranix.DrxUi
{
	/// <summary>
	/// the names says it all
	/// </summary>
	public class DrxUiTemporaryForm : Form
	{
		public DrxUiTemporaryForm()
		{ }

		/// <summary>
		/// The form closes itself as soon as it is shown, so ShowDialog returns immediately without
		/// leaving a window open.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Painting is suppressed so nothing is drawn during the brief time the form exists.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{ }
	}
}
