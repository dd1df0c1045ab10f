/*
 * Defines a string property whose grid cell is a tree-grid cell made by the database factory. It
 * is found or created inside a BrxPropertyArray in the same way as the other property types. All
 * value handling is inherited from BrxPropertyString; only the cell type and the factory method
 * differ.
 */
using System;
using System.Windows.Forms;

namespace Jalranix
{
    namespace BrxData
    {
        using BrxDataManagers;
        namespace BrxProperties
        {
            public class BrxPropertyTreeGrid : BrxPropertyString
            {
                // Konstruktor
                public BrxPropertyTreeGrid()
                {
                }
                // Methoden
                // Erzeugt eine neue Instanz
                public override DataGridViewCell createDataGridViewCell()
                {
                    // The cell comes from the factory singleton rather than from a plain cell
                    // constructor; a null result is returned as null.
                    DataGridViewCell dataGridViewCell = BrxDbFactory.instanceDb().createBrxUiTreeGridCell();
                    if (dataGridViewCell == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    return dataGridViewCell;
                }
                // Erstellt eine neue Property mit den gegebenen Parametern
                public static BrxPropertyTreeGrid createProperty(string name, BrxPropertyArray properties, int index, bool multiEdit)
                {
                    if (name == null)
                    {
                        return null;
                    }
                    if (properties == null)
                    {
                        return null;
                    }
                    // An existing BrxPropertyTreeGrid with this name is returned as it is;
                    // otherwise a new one is added. A property of another type under the same name
                    // is not reused.
                    BrxPropertyTreeGrid brxPropertyTreeGrid = (properties.get(name) as BrxPropertyTreeGrid);
                    if (brxPropertyTreeGrid == null)
                    {
                        brxPropertyTreeGrid = new BrxPropertyTreeGrid();
                        if (brxPropertyTreeGrid == null)
                        {
                            return null;
                        }
                        brxPropertyTreeGrid.msName = name;
                        brxPropertyTreeGrid.mnIndex = index;
                        brxPropertyTreeGrid.msControlName = name;
                        brxPropertyTreeGrid.mbMultiEdit = multiEdit;
                        properties.add(brxPropertyTreeGrid);
                    }
                    return brxPropertyTreeGrid;
                }
            }
        }
    }
}
