using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;

using ResultStatus = Jalranix.RrxEnums.ResultStatus;

namespace Jalranix.RrxData.RrxProperties
{
    /// <summary>
    /// A string property whose grid cell is a tree-grid cell supplied by the factory.
    /// </summary>
    public class RrxPropertyTreeGrid : RrxPropertyString
    {
        #region Constructor, Destructor
        public RrxPropertyTreeGrid ()
        {
        }
        #endregion

        public override DataGridViewCell createDataGridViewCell()
        {
            DataGridViewCell lpCell = RrxDbFactory.instanceDb().createRrxUiTreeGridCell();

            if (null == lpCell)
            {
                GC.KeepAlive(this);
                return null;
            }

            return lpCell;
        }

        #region Statice
        /// <summary>
        /// Unlike the string-list property, an existing property is returned unchanged; name, index
        /// and multi-edit are set only when it is first created.
        /// </summary>
        public static RrxPropertyTreeGrid createProperty (
            string name,
            RrxPropertyArray properties,
            int index)
        {

            if (null == name)
                return null;
            if (null == properties)
                return null;

            // Extragem proprietatea din tabela hash
            RrxPropertyTreeGrid lpProperty = 
                               properties.get (name) as RrxPropertyTreeGrid;

            // Determina daca proprietatea exista in tabela hash.
            if (null == lpProperty)
            {
                lpProperty = new RrxPropertyTreeGrid ();
                if (null == lpProperty)
                    return null;

                // Proprietatea nu exista in array si trebuie sa fie creata
                lpProperty.msName = name;
                lpProperty.mnIndex = index;
                lpProperty.msControlName = name;
                // Tree-grid properties are never multi-edit.
                lpProperty.mbMultiEdit = false;

                // Adaugam proprietatea in array
                properties.add (lpProperty);
            }

            return lpProperty;
        }
        #endregion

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
                    // din clasa RrxPropertyTreeGrid.

                    base.Dispose (true);
                }
            }

            // Eliberam resursele utilizate in clase derivate.
            base.Dispose (false);

        }

        #endregion

    }
}
