/*
 * Supplies Windows Forms grid cells by overriding BrxDbFactory's create methods, and keeps one
 * lazily created instance of itself. That instance is also stored in the base class's mInstanceDb
 * field. Each create method builds and returns a new cell of one fixed type.
 */
using System.Windows.Forms;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
  public class BrxUiFactory : BrxDbFactory
  {
    public BrxUiFactory()
    {
    }

    /// <summary>
    /// Builds the factory on the first call only; later calls return the same object. mInstanceDb
    /// is set in the same step, so the base-level instance field and mInstanceUi refer to one
    /// object.
    /// </summary>
    public static BrxUiFactory instanceUi()
    {
      if ( mInstanceUi == null )
      {
        mInstanceUi = new BrxUiFactory();
        // hook up managers in base class
        mInstanceDb = mInstanceUi;
      }
      return mInstanceUi;
    }

    public override DataGridViewCell createBrxUiTextBoxButtonCell()
    {
      BrxUiTextBoxButtonCell cell = new BrxUiTextBoxButtonCell();
      if ( cell == null )
        return null;
      return cell;
    }

    public override DataGridViewCell createBrxUiDataGridViewDisableButtonCell()
    {
      // This cell type comes from the CyvivikUi namespace rather than BrxUi, although the method
      // name says BrxUi.
      Jalranix.CyvivikUi.CyvivikUiDataGridViewDisableButtonCell cell = new Jalranix.CyvivikUi.CyvivikUiDataGridViewDisableButtonCell();
      if ( cell == null )
        return null;
      return cell;
    }

    public override DataGridViewCell createBrxUiDataGridViewExtendedComboBoxCell()
    {
      BrxUiDataGridViewExtendedComboBoxCell cell = new BrxUiDataGridViewExtendedComboBoxCell();
      if ( cell == null )
        return null;
      return cell;
    }

    public override DataGridViewCell createBrxUiTreeGridCell()
    {
      BrxUiTreeGridCell cell = new BrxUiTreeGridCell();
      if ( cell == null )
        return null;
      return cell;
    }

    public override DataGridViewCell createBrxUiDataGridViewDisableCheckBoxCell()
    {
      BrxUiDataGridViewDisableCheckBoxCell cell = new BrxUiDataGridViewDisableCheckBoxCell();
      if ( cell == null )
        return null;
      return cell;
    }

    /// <summary>
    /// Runs this class's own cleanup before the base cleanup, and only on the explicit disposing
    /// path; the other path goes straight to the base.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        // dispose of managed resources.
        currDispose();
        base.Dispose( true );
      }
      else
      {
        base.Dispose( false );
      }

    }

    private void currDispose()
    {
    }

    /// <summary>
    /// Holds the shared factory; it stays null until instanceUi is first called.
    /// </summary>
    protected static BrxUiFactory mInstanceUi = null;
  }
}
