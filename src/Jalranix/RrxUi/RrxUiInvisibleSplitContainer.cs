using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
  // InvisibleSplitContainer
  public class RrxUiInvisibleSplitContainer : System.Windows.Forms.SplitContainer
  {
    protected bool mbVisible;
    protected bool mbResizable;

    /// <summary>
    /// visible controls whether the control may take a tab stop, and resizable controls whether the
    /// mouse can move the splitter.
    /// </summary>
    public RrxUiInvisibleSplitContainer(bool visible, bool resizable)
    {
      bool bDisposeOverride = false;			// kinda RAII..

      try
      {
        mbVisible = visible;
        mbResizable = resizable;

        // Set only after every step succeeds, so the finally block disposes the control only when
        // construction throws.
        bDisposeOverride = true;
      }
      finally
      {
        // dispose if an exception is thrown
        if (!bDisposeOverride)
          base.Dispose(true);
      }
    }

    public RrxUiInvisibleSplitContainer()
    {
      bool bDisposeOverride = false;			// kinda RAII..

      try
      {
        mbVisible = false;
        mbResizable = false;

        bDisposeOverride = true;
      }
      finally
      {
        // dispose if an exception is thrown
        if (!bDisposeOverride)
          base.Dispose(true);
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (mbVisible)
      {
            base.OnPaint(e);
      }
      else
      {
            base.OnPaint(e);
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      // this is a bugfix for panel size not properly settled down at design time 
      bool bRunningInDevenv = false;
      // At design time mouse events always pass through, so panels can still be sized in the
      // designer.
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        bRunningInDevenv = true;
      else // this is weaker and missing dependability 
      {
        const string pszRunning = "DEVENV";
        // Fallback design-time detection by process name, for cases where UsageMode does not
        // report design time.
        if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToUpper().Equals(pszRunning))
          bRunningInDevenv = true;
      }
      // code from c++ port end

      if (mbResizable || bRunningInDevenv)
        base.OnMouseMove(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // this is a bugfix for panel size not properly settled down at design time 
      bool bRunningInDevenv = false;
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        bRunningInDevenv = true;
      else // this is weaker and missing dependability 
      {
        const string pszRunning = "DEVENV";
        if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToUpper().Equals(pszRunning))
          bRunningInDevenv = true;
      }
      // code from c++ port end

      if (mbResizable || bRunningInDevenv)
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // this is a bugfix for panel size not properly settled down at design time 
      bool bRunningInDevenv = false;
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        bRunningInDevenv = true;
      else // this is weaker and missing dependability 
      {
        const string pszRunning = "DEVENV";
        if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToUpper().Equals(pszRunning))
          bRunningInDevenv = true;
      }
      // code from c++ port end

      if (mbResizable || bRunningInDevenv)
        base.OnMouseUp(e);
    }
    protected override void OnTabStopChanged(System.EventArgs e)
    {
      // An invisible container is kept out of the tab order whenever TabStop changes; the base
      // handler is not called.
      if (!mbVisible)
      {
        TabStop = false;
      }
    }
  }
}
