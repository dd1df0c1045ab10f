/*
 * Records whether the last tab change stopped partway. Deselecting sets LastTabChangeFailed to
 * true and a following Selecting clears it, so a handler that cancels Deselecting leaves the flag
 * true.
 */
using System.Windows.Forms;
using Jalranix.BrxUi;

namespace Jalranix.BrxUi
{
  public class BrxUiTabControlExtended : TabControl
  {
    public BrxUiTabControlExtended()
    {
      mbLastTabChangeFailed = false;
    }

    public bool LastTabChangeFailed
    {
      get
      {
        return mbLastTabChangeFailed;
      }

      set
      {
         mbLastTabChangeFailed = value;
      }

    }

    protected override void WndProc( ref Message m )
    {
      base.WndProc( ref m );
    }

    protected override void OnDeselecting( TabControlCancelEventArgs e )
    {
      // The flag is set before the base call raises the Deselecting handlers.
      mbLastTabChangeFailed = true;
      base.OnDeselecting( e );
    }

    protected override void OnSelecting( TabControlCancelEventArgs e )
    {
      mbLastTabChangeFailed = false;
      base.OnSelecting( e );
    }

    private bool mbLastTabChangeFailed;
  }
}
