using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// The loading counterparts of the save methods beside them, which RrxWindowState calls: they
    /// read back what those write.
    /// </summary>
    public partial class RrxWindowState
    {
        /// <summary>
        /// Reads a list of integers stored by saveIntArrToReg ("100,80,40"); defValue, in the same
        /// form, stands where the value is missing.
        /// </summary>
        public bool loadIntArrFromReg(string regPath, string regSubKey, ref List<int> arr, string defValue)
        {
            if (arr == null)
            {
                arr = new List<int>();
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_regPath + @"\" + regPath))
            {
                string strList = key.GetValue(regSubKey, defValue) as string;
                arr.Clear();
                if (!String.IsNullOrEmpty(strList))
                {
                    foreach (string item in strList.Split(','))
                    {
                        int value;
                        if (int.TryParse(item, out value))
                        {
                            arr.Add(value);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Restores what saveGridCtrl stored: the column widths in collection order and the sort.
        /// </summary>
        private bool loadGridCtrl(Control ctrl, RegistryKey key)
        {
            DataGridView dataGridView = ctrl as DataGridView;

            if (null == dataGridView)
            {
                return false;
            }

            string wdths = key.GetValue("ColumnWidths", null) as string;
            if (!String.IsNullOrEmpty(wdths))
            {
                string[] items = wdths.Split(',');
                for (int i = 0; i < items.Length && i < dataGridView.Columns.Count; i++)
                {
                    int nWidth;
                    if (int.TryParse(items[i], out nWidth) && nWidth > 0)
                    {
                        dataGridView.Columns[i].Width = nWidth;
                    }
                }
            }

            int sortedColumn = key.GetValue("SortedColumn", -1) is int col ? col : -1;
            int sortedOrder = key.GetValue("SortedOrder", -1) is int order ? order : -1;
            if (sortedColumn >= 0 && sortedColumn < dataGridView.Columns.Count &&
                dataGridView.Columns[sortedColumn].SortMode != DataGridViewColumnSortMode.NotSortable &&
                (sortedOrder == (int)SortOrder.Ascending || sortedOrder == (int)SortOrder.Descending))
            {
                dataGridView.Sort(dataGridView.Columns[sortedColumn],
                    sortedOrder == (int)SortOrder.Ascending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Restores the splitter position savePropGridCtrl stored.
        /// </summary>
        private bool loadPropGridCtrl(Control ctrl, RegistryKey key)
        {
            PropertyGrid propGrid = ctrl as PropertyGrid;

            if (null == propGrid)
            {
                return false;
            }

            int pos = key.GetValue("PropGridSplitter", -1) is int value ? value : -1;
            if (pos >= 0)
            {
                setPropertyGridSplitterPos(propGrid, pos);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The splitter position of a PropertyGrid, read from the label width of its private grid
        /// view (the counterpart of setPropertyGridSplitterPos); -1 where it can't be read.
        /// </summary>
        static private int getPropertyGridSplitterPos(PropertyGrid propGrid)
        {
            FieldInfo gridViewField = propGrid.GetType().GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic);
            object gridView = gridViewField?.GetValue(propGrid);
            if (gridView == null)
            {
                return -1;
            }

            PropertyInfo labelWidth = gridView.GetType().GetProperty("InternalLabelWidth", BindingFlags.Instance | BindingFlags.NonPublic);
            if (labelWidth == null)
            {
                return -1;
            }

            return (int)labelWidth.GetValue(gridView, null);
        }
    }
}
