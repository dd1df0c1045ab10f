/*
 * Keeps one lazily created shared utility object reached through instance(); the journal hook does
 * nothing and the three highlight calls return kNotImplementable, so real behaviour must come from
 * overrides.
 */
namespace Jalranix.RrxUi
{
public class RrxUiUtilBase : System.IDisposable
{
public RrxUiUtilBase()
{
}
private void Class_Terminate()
{
}
public static RrxUiUtilBase instance()
{
// The object is created on the first call only; every later call returns that same instance.
if (mInstance == null)
{
 mInstance = new RrxUiUtilBase();
if (mInstance == null)
 return null;
}
return mInstance;
}
public virtual void writeJournalText(string txt)
{
}
public virtual Jalranix.RrxEnums.ResultStatus doHighlight(object dialog)
{
return Jalranix.RrxEnums.ResultStatus.kNotImplementable;
}
public virtual Jalranix.RrxEnums.ResultStatus startHighlight(object obj,bool bStartPrompt)
{
return Jalranix.RrxEnums.ResultStatus.kNotImplementable;
}
public virtual Jalranix.RrxEnums.ResultStatus endHighlight(object obj)
{
return Jalranix.RrxEnums.ResultStatus.kNotImplementable;
}
/// <summary>
/// Protected, so a derived class can place its own instance here for instance() to return.
/// </summary>
protected static RrxUiUtilBase mInstance = null;
protected virtual void Dispose(bool disposing)
{
// Class_Terminate runs only when disposing is true, as it is when called through the public
// Dispose.
if (disposing)
{
Class_Terminate();
}
}
public void Dispose()
{
// Do not change this code.  Put dispose logic in Dispose(Boolean disposing) above.
Dispose(true);
System.GC.SuppressFinalize(this);
}
}
}
