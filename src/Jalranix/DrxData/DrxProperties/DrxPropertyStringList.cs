using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
    /// <summary>
    /// Text property chosen from a list of texts, shown in a combo box. With AddNewStringEntry a
    /// typed text joins the list.
    /// </summary>
    public class DrxPropertyStringList : DrxPropertyString
    {
        protected readonly List<string> mStringEntries = new List<string>();
        protected ArrayList mDataSource;
        protected bool mbAddNewStringEntry;

        /// <summary>
        /// The value must be one of the listed entries (kInvalidData otherwise). A new typed entry
        /// is added in front of the list when new entries are allowed.
        /// </summary>
        public override ResultStatus validate(object value)
        {
            bool differs = CompareTo(value, kCompareByValues) != 0;
            DrxPropertyValue lpValue = Value;
            if (lpValue == null)
            {
                return ResultStatus.kNullReference;
            }
            bool modified = lpValue[PropertyStatus.kModified];
            ResultStatus status = base.validate(value);

            getDataSource(false);
            if (mbAddNewStringEntry && differs && 0 > mDataSource.IndexOf(value))
            {
                DrxIPropertyGrid lpGrid = mControl as DrxIPropertyGrid;
                IList items = lpGrid != null ? (lpGrid.getCell(this) as DataGridViewComboBoxCell)?.Items : (mControl as ComboBox)?.Items;
                if (items == null)
                {
                    return ResultStatus.kNullReference;
                }
                mDataSource.Insert(0, value);
                items.Insert(0, value);
                if (lpGrid != null && lpGrid.isCurrentCellDirty())
                {
                    lpGrid.commitEdit(DataGridViewDataErrorContexts.Commit);
                }
                status = setValueToControl(value);
            }

            getDataSource(false);
            if (0 > mDataSource.IndexOf(lpValue.ValueCurrent))
            {
                return ResultStatus.kInvalidData;
            }
            // The "multiple values" entry is offered only until the first real change.
            if (!modified && DrxPropertyValue.isValueMultiple(lpValue.ValueInitial))
            {
                setValueToControl(lpValue.ValueCurrent);
                status = setDataSource(false);
            }
            return status;
        }

        /// <summary>
        /// The list is filled before the value is set, so the control finds the value among its
        /// items.
        /// </summary>
        public override ResultStatus connectToControl(Control control)
        {
            ResultStatus status = base.connectToControl(control);
            DrxPropertyValue lpValue = Value;
            if (lpValue == null)
            {
                return ResultStatus.kNullReference;
            }
            if (status != ResultStatus.kOk)
            {
                return status;
            }
            setDataSource(true);
            return setValueToControl(lpValue.ValueCurrent);
        }

        /// <summary>
        /// The grid shows the text in a combo box cell, which the list fills with the entries.
        /// </summary>
        public override DataGridViewCell createDataGridViewCell()
        {
            return new DataGridViewComboBoxCell();
        }

        /// <summary>
        /// A grid's combo box lets the user type only when new entries are allowed.
        /// </summary>
        public override ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox lpCombo = e?.Control as ComboBox;
            if (!(cell is DataGridViewComboBoxCell) || lpCombo == null)
            {
                return ResultStatus.kNullReference;
            }
            lpCombo.DropDownStyle = mbAddNewStringEntry ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Creates the property, or takes the existing one of that name, and (re)loads its entries
        /// from the texts in stringList.
        /// </summary>
        public static DrxPropertyStringList createProperty(string name, DrxPropertyArray properties, int index, DrxArray stringList, [MarshalAs(UnmanagedType.U1)] bool multiEdit, [MarshalAs(UnmanagedType.U1)] bool addNewValues)
        {
            if (name == null || properties == null)
            {
                return null;
            }
            DrxPropertyStringList lpProperty = properties.get(name) as DrxPropertyStringList;
            bool firstTime = (lpProperty == null);
            if (firstTime)
            {
                lpProperty = new DrxPropertyStringList();
            }
            lpProperty.msName = name;
            lpProperty.mnIndex = index;
            lpProperty.msControlName = name;
            lpProperty.mbMultiEdit = multiEdit;
            lpProperty.mbAddNewStringEntry = addNewValues;
            lpProperty.mValidationArray.removeAll();
            lpProperty.mStringEntries.Clear();
            lpProperty.mDataSource = null;
            for (int i = 0; i < stringList.size(); i++)
            {
                string strEntry = stringList.getAt(i) as string;
                if (strEntry != null)
                {
                    lpProperty.mStringEntries.Add(strEntry);
                }
            }
            if (firstTime)
            {
                properties.add(lpProperty);
            }
            return lpProperty;
        }

        public static DrxPropertyStringList createProperty(string name, DrxPropertyArray properties, int index, DrxArray stringList, [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            return createProperty(name, properties, index, stringList, multiEdit, false);
        }

        /// <summary>
        /// Hands out the chosen text only when it was modified; otherwise kNotModified.
        /// </summary>
        public static new ResultStatus getPropertyValue(ref string value, string name, DrxPropertyArray properties)
        {
            if (name == null || properties == null)
            {
                return ResultStatus.kNullReference;
            }
            DrxPropertyStringList lpProperty = properties.get(name) as DrxPropertyStringList;
            if (lpProperty == null)
            {
                return ResultStatus.kNullReference;
            }
            if (lpProperty.Value != null && lpProperty.Value[PropertyStatus.kModified])
            {
                value = lpProperty.Value.ValueCurrent as string;
                return (value == null) ? ResultStatus.kNullReference : ResultStatus.kOk;
            }
            return ResultStatus.kNotModified;
        }

        public List<string> StringEntries { get { return mStringEntries; } }

        public bool AddNewStringEntry { get { return mbAddNewStringEntry; } set { mbAddNewStringEntry = value; } }

        /// <summary>
        /// Fills the grid cell or the combo box with the entries once; later, in list multi-edit,
        /// drops the "multiple values" entry in front.
        /// </summary>
        protected ResultStatus setDataSource([MarshalAs(UnmanagedType.U1)] bool bAddValueMultiple)
        {
            IList items = null;
            if (isControlPropertyGrid(mControl))
            {
                items = (((DrxIPropertyGrid)mControl).getCell(this) as DataGridViewComboBoxCell)?.Items;
            }
            else if (mControl is ComboBox lpCombo)
            {
                lpCombo.DropDownStyle = mbAddNewStringEntry ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                items = lpCombo.Items;
            }
            if (items == null)
            {
                return ResultStatus.kNullReference;
            }
            if (items.Count == 0)
            {
                mDataSource = null;
                getDataSource(bAddValueMultiple);
                foreach (object item in mDataSource)
                {
                    items.Add(item);
                }
            }
            else if (mDataSource != null && mDataSource.Count > 0 && DrxPropertyValue.isValueMultiple(mDataSource[0]))
            {
                mDataSource.RemoveAt(0);
                items.RemoveAt(0);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Builds the list once: the "multiple values" entry first when asked for and shown, then
        /// the texts.
        /// </summary>
        protected void getDataSource([MarshalAs(UnmanagedType.U1)] bool bAddValueMultiple)
        {
            if (mDataSource == null)
            {
                mDataSource = new ArrayList();
                DrxPropertyValue lpValue = Value;
                if (bAddValueMultiple && lpValue != null && DrxPropertyValue.isValueMultiple(lpValue.ValueCurrent))
                {
                    mDataSource.Add(DrxPropertyValue.getValueMultiple());
                }
                foreach (string entry in mStringEntries)
                {
                    mDataSource.Add(entry);
                }
            }
        }
    }
}
