/*
 * Reapplies a form's designer resources in a given culture, walking down from the form through its
 * controls and their menu items. ApplyCultureToForm may first set the thread's UI culture, then
 * builds one ComponentResourceManager for the form's type and, between SuspendLayout and
 * ResumeLayout, applies it to the form and to controls, tool strip and context menu items, grid
 * columns and list view columns. Each object is looked up by its Name as the resource key.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Jalranix.RrxDataManagers
{
	public partial class RrxLocalisation
	{
		/// <summary>
		/// Applies the form's resources in cultureInfo again, as the designer code does on
		/// construction; each flag takes one kind of object in or out.
		/// </summary>
		public static void ApplyCultureToForm(CultureInfo cultureInfo, Form form, bool bThreadCulture, bool bForm,
			bool bControls, bool bChildControls, bool bToolStripItems, bool bContextMenus, bool bGridColumns,
			bool bListViewColumns, bool bLayout)
		{
			// A null culture or form changes nothing, not even the thread culture.
			if (cultureInfo == null || form == null)
				return;
			if (bThreadCulture)
				System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

			// Resources come from the form's own type, so controls match the names the designer
			// gave them.
			ComponentResourceManager resources = new ComponentResourceManager(form.GetType());
			// Layout is held while sizes and locations change; bLayout decides whether
			// ResumeLayout runs the pending layout.
			form.SuspendLayout();
			if (bForm)
				resources.ApplyResources(form, "$this", cultureInfo);
			if (bControls)
				applyCultureToControls(resources, cultureInfo, form.Controls, bChildControls, bToolStripItems, bContextMenus, bGridColumns, bListViewColumns);
			form.ResumeLayout(bLayout);
		}

		private static void applyCultureToControls(ComponentResourceManager resources, CultureInfo cultureInfo, Control.ControlCollection controls,
			bool bChildControls, bool bToolStripItems, bool bContextMenus, bool bGridColumns, bool bListViewColumns)
		{
			foreach (Control control in controls)
			{
				resources.ApplyResources(control, control.Name, cultureInfo);
				ToolStrip toolStrip = control as ToolStrip;
				if (bToolStripItems && toolStrip != null)
					applyCultureToItems(resources, cultureInfo, toolStrip.Items);
				if (bContextMenus && control.ContextMenuStrip != null)
					applyCultureToItems(resources, cultureInfo, control.ContextMenuStrip.Items);
				DataGridView grid = control as DataGridView;
				if (bGridColumns && grid != null)
					foreach (DataGridViewColumn column in grid.Columns)
						resources.ApplyResources(column, column.Name, cultureInfo);
				ListView listView = control as ListView;
				if (bListViewColumns && listView != null)
					foreach (ColumnHeader column in listView.Columns)
						resources.ApplyResources(column, column.Name, cultureInfo);
				if (bChildControls)
					applyCultureToControls(resources, cultureInfo, control.Controls, true, bToolStripItems, bContextMenus, bGridColumns, bListViewColumns);
			}
		}

		private static void applyCultureToItems(ComponentResourceManager resources, CultureInfo cultureInfo, ToolStripItemCollection items)
		{
			foreach (ToolStripItem item in items)
			{
				resources.ApplyResources(item, item.Name, cultureInfo);
				ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
				// Drop-down items can nest, so menus are walked to any depth.
				if (dropDownItem != null && dropDownItem.HasDropDownItems)
					applyCultureToItems(resources, cultureInfo, dropDownItem.DropDownItems);
			}
		}
	}
}
