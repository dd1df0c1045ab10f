using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUi;
using Jalranix.RrxData;
using Jalranix.RrxUtils;

using RrxArray = Jalranix.RrxUtils.RrxArray;

using ResultStatus = Jalranix.RrxEnums.ResultStatus;
using PropertyStatus = Jalranix.RrxEnums.PropertyStatus;
using EditMode = Jalranix.RrxEnums.EditMode;

namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// A string property edited through a drop-down; mStringEntries holds the allowed strings and
    /// mDataSource the list actually bound to the control, built once on first display.
    /// </summary>
    public class RrxPropertyStringList : RrxPropertyString
    {
        protected readonly List<String> mStringEntries;
        protected ArrayList mDataSource;
        protected bool mbAddNewStringEntry;

        #region Constructul. Destructorul
        public RrxPropertyStringList ()
        {
            mStringEntries = new List<String> ();
            bool cleanup = false;

            try
            {
                mbAddNewStringEntry = false;
                mDataSource = null;

                // Initializarile standard s-au terminat cu succes.
                cleanup = true;
                return;
            }
            finally
            {
                // Eliberam resursele achizitionate de constructor
                // in cazul in care constructorul nu s-a terminat 
                // cu succes.
                if (false == cleanup)
                {
                    // Reached only if the body throws before cleanup is set, so a partly built
                    // object releases what the base acquired.
                    base.Dispose (true);
                }
            }
        }


        #endregion

        /// <summary>
        /// A list's cell in a grid is the factory's drop-down cell, which setDataSource fills
        /// with the entries (as the tree grid property takes its cell from the factory).
        /// </summary>
        public override DataGridViewCell createDataGridViewCell()
        {
            return RrxDbFactory.instanceDb().createRrxUiDataGridViewExtendedComboBoxCell();
        }

        public override ResultStatus validate (object value)
        {
            // CompareTo result is taken before base.validate runs, so diffValue reflects the value
            // as it stood on entry; 0 means unchanged, 1 means different.
            int diffValue = 0 == CompareTo (value, 1) ? 0 : 1;
            RrxPropertyValue lpValue = Value;
            if (null == lpValue)
                return ResultStatus.kNullReference;

            // Returneaza TRUE daca valoarea proprietatii a fost modificata
            // cel putin o data.
            bool modified = lpValue[PropertyStatus.kModified];
            
            ResultStatus status = base.validate (value);

            // A new typed entry is added only when new entries are allowed, the value differs and
            // it is not yet listed; it goes to the front of both the data source and the cell or
            // combo items so the two lists keep the same order.
            if (mbAddNewStringEntry && 0 != diffValue &&
                (null == mDataSource || 0 > mDataSource.IndexOf (value)))
            {
                RrxIPropertyGrid lpGrid = mControl as RrxIPropertyGrid;
                if (null == lpGrid)
                {
                    ComboBox lpCombo = mControl as ComboBox;
                    if (null != lpCombo)
                    {
                        mDataSource.Insert (0, value);
                        lpCombo.Items.Insert (0, value);
                    }
                }
                else
                {
                DataGridViewComboBoxCell lpCell =
                                         lpGrid.getCell(this) as
                                         DataGridViewComboBoxCell;
        if (null == lpCell)
            return ResultStatus.kNullReference;

                // mDataSource must already be built by setDataSource here, otherwise this throws.
                mDataSource.Insert (0, value);
                lpCell.Items.Insert (0, value);

                // The edit is committed before the value is pushed back so the grid does not hold
                // a pending edit that overwrites it.
                if (true == lpGrid.isCurrentCellDirty ())
                {
                    lpGrid.commitEdit (DataGridViewDataErrorContexts.Commit);
                }
                }

                status = setValueToControl (value);
            }

            // Verificam valoarea introdusa de utilizator
            if (0 > mDataSource.IndexOf(lpValue.ValueCurrent))
            {
                GC.KeepAlive (this);
                // The current value must be one of the listed entries; anything else, including a
                // value not yet inserted, is rejected.
                return ResultStatus.kInvalidData;
            }

            // A multiple-value placeholder is shown only until the user first edits; once the
            // property is unmodified but the initial value was multiple, the placeholder is
            // dropped from the list via setDataSource(false).
            if (false == modified && true == RrxPropertyValue.isValueMultiple (lpValue.ValueInitial)) 
            {
                setValueToControl (lpValue.ValueCurrent);
                status = setDataSource (false);
            }

            return status;
        }

        public override ResultStatus connectToControl (Control control)
        {
            ResultStatus status =  base.connectToControl (control); 

            RrxPropertyValue lpValue = Value;
    if (null == lpValue)
        return ResultStatus.kNullReference;

            if (ResultStatus.kOk != status)
                return status;

            // The data source is filled before the value is set so the control can find the value
            // among its items; its status is overwritten by setValueToControl.
            status =  setDataSource (true);

           status = setValueToControl (lpValue.ValueCurrent);
        
            GC.KeepAlive(this);

            return status;

        }

        public  override ResultStatus setValueToControl (object value)
        {

          ResultStatus status = base.setValueToControl(value);

          return status;
        }

        public override ResultStatus eventBeginEdit (
            DataGridViewCell cell,  DataGridViewEditingControlShowingEventArgs e)
        {
            // Only combo box cells are handled; any other cell type is reported as a null
            // reference.
            if (!(cell is DataGridViewComboBoxCell))
                return ResultStatus.kNullReference;
            if (null == e)
                return ResultStatus.kNullReference;

            ComboBox lpCombo = e.Control as ComboBox;
            if (null == lpCombo)
            {
                GC.KeepAlive (this);
                return ResultStatus.kNullReference;
            }

            // DropDown lets the user type a value not in the list; DropDownList restricts input to
            // listed entries.
            if (mbAddNewStringEntry)
            {
                lpCombo.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else
            {
                lpCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            }

            GC.KeepAlive (this);

            // A fost creat un ComboBox folosit pentru editarea si
            // afisarea valorii proprietatii.
            return ResultStatus.kOk;
        }

        #region Statice
        /// <summary>
        /// Returns the existing property with this name or creates one, then resets its settings
        /// and reloads the entries; the new property is added to the array only on first creation.
        /// </summary>
        public static RrxPropertyStringList createProperty (
            string name,
            RrxPropertyArray properties,
            int index,
            RrxArray stringList,
            [MarshalAs(UnmanagedType.U1)] bool multiEdit,
            [MarshalAs(UnmanagedType.U1)] bool addNewValues)
        {

            if (null == name)
                return null;
            if (null == properties)
                return null;

            bool firstTime = false;

            // Extragem proprietatea din tabela hash
            RrxPropertyStringList lpProperty = 
                               properties.get (name) as RrxPropertyStringList;

      if (null == lpProperty)
      {
          lpProperty = new RrxPropertyStringList ();
          if (null == lpProperty)
              return null;
                firstTime = true;
            }

            lpProperty.msName = name;
            lpProperty.mnIndex = index;
            lpProperty.msControlName = name;
            lpProperty.mbMultiEdit = multiEdit;
            lpProperty.mbAddNewStringEntry = addNewValues;

            // Entries are cleared before reloading so repeated calls do not duplicate strings;
            // non-string and null items in stringList are skipped.
            lpProperty.mValidationArray.removeAll ();
            lpProperty.mStringEntries.Clear ();

            // stringList must not be null, it is dereferenced without a check.
            int i = 0, iArraySize = stringList.size ();
            if (0 < iArraySize)
            {
                string strEntry;
                do
                {
                    strEntry = stringList.getAt(i) as string;

                    if (null != strEntry)
                        lpProperty.mStringEntries.Add(strEntry);
                    i++;
                } while (i < iArraySize);
            }


            if (firstTime) // Am creat o proprietate noua
              properties.add(lpProperty);

            return lpProperty;
        }

        public static RrxPropertyStringList createProperty (
            string name,
            RrxPropertyArray properties,
            int index,
            RrxArray stringList,
        [MarshalAs(UnmanagedType.U1)] bool multiEdit)
        {
            return createProperty(name, properties, index, stringList, multiEdit, false);
        }

        /// <summary>
        /// Gives a value only when the user has modified the property; otherwise returns
        /// kNotModified and leaves value untouched.
        /// </summary>
        public static ResultStatus getPropertyValue (ref string value, 
                                                     string name,
                                                     RrxPropertyArray properties)
        {
            if (null == name)
                return ResultStatus.kNullReference;
            if (null == properties)
                return ResultStatus.kNullReference;

            // Tabela hash contine toate proprietatile din clasa RrxProperty,
            // calculam hash-codul numelui proprietatii si cautam in tabela hash
            RrxPropertyStringList lpProperty = 
                               properties.get (name) as RrxPropertyStringList;
            if (null == lpProperty)
                return ResultStatus.kNullReference;

            // Returneaza informatiile de validare
            if (null != lpProperty.Value)
            {
                // Daca proprietatea a fost modificata atunci proprietatea
                // trebuie sa detina o valaoare obtinuta in urma modificarii
                // ei efectuate de utilizator
                if (lpProperty.Value[PropertyStatus.kModified])
                {
                    value = lpProperty.Value.ValueCurrent as string;
                    return (null == value) ? ResultStatus.kNullReference : ResultStatus.kOk;
                }
            }

            // In caz contrar functia nu returneaza nici o valoare
            return ResultStatus.kNotModified;
        }
        #endregion

        /**

        Proprietati
        */
        #region Proprietati

    public List<String> StringEntries
        {
            get { return mStringEntries; }
        }

    public bool AddNewStringEntry
    {get{return mbAddNewStringEntry;}
     set {mbAddNewStringEntry = value;}
    }
        #endregion

        /// <summary>
        /// Fills the control's items once, when empty; on later calls it only removes a leading
        /// multiple-value placeholder, so a placeholder can be present only at index 0.
        /// </summary>
        protected ResultStatus setDataSource([MarshalAs(UnmanagedType.U1)] bool bAddValueMultiple)
        {
            // Aceeasi sursa de date va fi initializa o singura data.
            // Sursa de date se va initializa implicit la prima
            // postare a datelor in celula.

            // Sursa de date consta dintr-un vector de string-uri care vor 
            // compune lista derulanta ce apare la editarea continutului 
            // celulei. Mai intai se initializeaza sursa de date si apoi
            // se ataseaza la celula.

            ResultStatus status = ResultStatus.kOk;

            // Conectam sursa de date si la celula

            ArrayList lpArray;
            if (true == RrxPropertyBase.isControlPropertyGrid (mControl))
            {
                    RrxIPropertyGrid lpGrid = mControl as RrxIPropertyGrid;
                    if (null == lpGrid)
                        return ResultStatus.kNullReference;

                    DataGridViewComboBoxCell lpCell = 
                                             lpGrid.getCell (this) as
                                             DataGridViewComboBoxCell;

                    if (null == lpCell)
                        return ResultStatus.kNullReference;

                // Sursa de date este legata de un control de tip DataGridView.
                // initializam sursa de date la construirea controlului.
                if (0 == lpCell.Items.Count) 
                {
                    getDataSource (bAddValueMultiple);

                    lpArray = mDataSource;
                    if (null == lpArray)
                        return ResultStatus.kNullReference;

                    foreach (object item in lpArray)
                    {
                        if (null == item)
                            continue;
                        lpCell.Items.Add (item);
                    }
                }
                else if (mParent.Parent.EditMode == EditMode.kListMultiEdit) 
                {
                    if (null == mDataSource)
                        return ResultStatus.kNullReference;

                    object obj = lpCell.Items[0];
                    if (true == RrxPropertyValue.isValueMultiple (obj))
                    {
                        mDataSource.RemoveAt(0);
                        lpCell.Items.RemoveAt(0);
                    }
                }
            }
            else
            {
                ListControl lpControl = mControl as ListControl;
                ComboBox lpCombo = lpControl as ComboBox;

                if (null != lpCombo)
                {
                    if (0 == lpCombo.Items.Count)
                    {
                        if (mbAddNewStringEntry)
                        {
                            lpCombo.DropDownStyle = ComboBoxStyle.DropDown;
                        }
                        else
                        {
                            lpCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                        }
                        getDataSource(bAddValueMultiple);

                        lpArray = mDataSource;
                        if (null == lpArray)
                            return ResultStatus.kNullReference;

                        foreach (object item in lpArray)
                        {
                            if (null == item)
                                continue;
                            lpCombo.Items.Add(item);
                        }
                    }
                    else
                    {
                        // mDataSource is indexed here without a null or empty check.
                        if (true == RrxPropertyValue.isValueMultiple(mDataSource[0]))
                        {
                            mDataSource.RemoveAt(0);
                            lpCombo.Items.RemoveAt(0);
                        }
                    }
                }
                else
                {
                    if (!(lpControl is ListControl))
                    {
                        GC.KeepAlive(this);
                        return ResultStatus.kNullReference;
                    }

                    // Sursa de date este legata de controalele normale. 
                    // Initializam sursa de date la afisarea proprietatii.
                    if (lpControl.DataSource == null)
                    {
                        getDataSource(bAddValueMultiple);

                        lpArray = mDataSource;
                        if (null == lpArray)
                            return ResultStatus.kNullReference;

                        lpControl.DataSource = lpArray;
                    }
                    else
                    {
                        lpArray = mDataSource;
                        if (null == lpArray)
                            return ResultStatus.kNullReference;

                        if (0 < lpArray.Count)
                        {
                            if (true == RrxPropertyValue.isValueMultiple(mDataSource[0]))
                            {
                                mDataSource.RemoveAt(0);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive (this);
            return status;
        }

        /// <summary>
        /// Builds mDataSource only once; later calls keep the existing list even if entries
        /// changed.
        /// </summary>
        protected void getDataSource([MarshalAs(UnmanagedType.U1)] bool bAddValueMultiple)
        {
            if (mDataSource == null)
            {

                // Iniializam sursa de date din proprietate.
     
          RrxPropertyValue lpValue = Value;
          if (null == lpValue)
              return;

                mDataSource = new ArrayList ();
                if (null == mDataSource)
                    return;

                // Populam arrayul
                if (true == bAddValueMultiple && 
                    true == RrxPropertyValue.isValueMultiple (lpValue.ValueCurrent))
                {
                    mDataSource.Add(RrxPropertyValue.getValueMultiple());
                }
                
                foreach (string entry in mStringEntries)
                {
                    if (null == entry)
                        continue;
                    mDataSource.Add(entry);
                }
            }

            GC.KeepAlive (this);
        }

        /**

        Dispose, Destructorul
        */
        #region Dispose, Destructorul

        protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposeAll)
        {

            // Metoda se apeleaza din constructor cand suntem intr-un
            // punct al constructorului cand constructorul nu a fost
            // terminat cu succes.
            if (true == disposeAll)
            {
                try
                {
                    return;
                }
                finally
                {
                    // Eliberam resursele utilizate in clasele derivate 
                    // din clasa RrxPropertyStringList.

                    base.Dispose (true);
                }
            }

            // Eliberam resursele utilizate in clase derivate.
            base.Dispose (false);

        }

        #endregion
    }
}
