/*
 * A grid column whose template cell is a BrxUiTreeGridCell.
 */
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxData;

namespace Jalranix.BrxUi
{
  public class BrxUiTreeGridColumn : DataGridViewColumn
  {
    public BrxUiTreeGridColumn() : base( new BrxUiTreeGridCell() )
    {
    }
  }
}
