/*
 * Lazily creates one shared factory on the first instanceDb call and returns that same object
 * afterwards; every cell-creation method returns null here and is virtual, so only a derived class
 * can supply real cells.
 */
namespace Jalranix.RrxDataManagers
{
public class RrxDbFactory : System.IDisposable
{
public RrxDbFactory()
{
}
private void Class_Terminate()
{
}
public static RrxDbFactory instanceDb()
{
// Only the first call, while the static field is still null, builds an instance; later calls
// return the stored one.
if (mInstanceDb == null)
{
mInstanceDb = new RrxDbFactory();
}
return mInstanceDb;
}
public virtual System.Windows.Forms.DataGridViewCell createRrxUiTextBoxButtonCell()
{
return null;
}
public virtual System.Windows.Forms.DataGridViewCell createRrxUiCheckBoxButtonCell()
{
return null;
}
public virtual System.Windows.Forms.DataGridViewCell createRrxUiDataGridViewDisableButtonCell()
{
return null;
}
public virtual System.Windows.Forms.DataGridViewCell createRrxUiDataGridViewExtendedComboBoxCell()
{
return null;
}
public virtual System.Windows.Forms.DataGridViewCell createRrxUiTreeGridCell()
{
return null;
}
/// <summary>
/// Being protected, a derived class can store its own instance here before instanceDb runs, and
/// instanceDb will then return it instead.
/// </summary>
protected static RrxDbFactory mInstanceDb = null;
protected virtual void Dispose(bool disposing)
{
}
public void Dispose()
{
// Do not change this code.  Put dispose logic in Dispose(Boolean disposing) above.
Dispose(true);
System.GC.SuppressFinalize(this);
}
}
}
