 /*
  * A GroupBox that can shrink to a small "+"/"-" button and later return to its earlier height.
  * The button is created on the first size change, and a collapse requested before then is
  * remembered and applied at that point. When the parent is a TableLayoutPanel, the box is resized
  * through the Height of its row's RowStyle; otherwise it sets its own Size. The caption is pushed
  * right with leading spaces so the text clears the button.
  */
 using System;
 using System.Windows.Forms;
 using System.Drawing;

namespace Jalranix.BrxUi
{
  public class BrxUiExpandableGroupBox : GroupBox
  {

    public BrxUiExpandableGroupBox()
    {
      mCollapseButton = null;
      mbCollapsed = false;
      mbUpdating = false;
      mbInitialized = false;
      mbFirstResize = true;
    }

    public void toggleExpandState()
    {
      Collapsed = ( mbCollapsed ) ? false : true;
    }

    public void expand()
    {
      Collapsed = false;
    }

    public void collapse()
    {
      Collapsed = true;
    }

    public bool Collapsed
    {
      get
      {
        return mbCollapsed;
      }

      set
      {
        if ( mbCollapsed != value )
        {
          // Before the first size change there is no button and no recorded size, so only the flag
          // and caption change here; OnSizeChanged applies the real resize later.
          if ( !mbFirstResize )
          {
            TableLayoutPanel parentTableLayoutPanel = Parent as TableLayoutPanel;
            if ( parentTableLayoutPanel != null )
            {
              int row = parentTableLayoutPanel.GetRow( this );
              // A row outside the table's row range makes the setter return without changing the
              // flag, so Collapsed keeps its old value.
              if ( row >= 0 && row < parentTableLayoutPanel.RowCount )
              {
                RowStyle rowStyle = parentTableLayoutPanel.RowStyles[row];
                if ( value == true )
                {
                  Size currSize = Size;
                  // Stores the largest height seen as the height to restore. For example, with a
                  // recorded height of 150 and a current height of 200, the stored size becomes
                  // the full 200-tall Size.
                  if ( mOriginalSize.Height < currSize.Height )
                    mOriginalSize = Size;

                  // With the 20-pixel button, the collapsed row is 30 pixels high.
                  rowStyle.Height = mCollapseButton.Height + 10;
                }
                else
                {
                  rowStyle.Height = mOriginalSize.Height;
                }
              }
              else
              {
                GC.KeepAlive( this );
                return;
              }
            }
            else if ( value == true )
            {
              Size currSize = Size;
              if ( mOriginalSize.Height < currSize.Height )
                mOriginalSize = Size;
              Size newSize = Size;
              int height = mCollapseButton.Height + 10;
              Size = new Size( newSize.Width, height );
            }
            else
            {
              Size currSize = Size;
              // When expanding without a table parent, a size with zero or negative width replaces
              // the remembered size before that size is applied.
              if ( currSize.Width <= 0 )
                mOriginalSize = Size;
              Size = mOriginalSize;
            }
          }

          mbCollapsed = value;
          Button button = mCollapseButton;
          if ( button != null )
          {
            button.Text = ( value == true ) ? "+" : "-";
          }
          GC.KeepAlive( this );
        }
      }
    }

    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );

      // Runs only on the first size change. It creates the 20x20 button at (6,0) over the caption
      // and records the starting size as the size to restore.
      if ( mbFirstResize )
      {
        mCollapseButton = new Button();
        mCollapseButton.Size = new Size( 20, 20 );
        mCollapseButton.Location = new Point( 6, 0 );
        mCollapseButton.Text = "-";
        mCollapseButton.Click += new EventHandler( collapseButton_Click );
        Button button = mCollapseButton;
        Controls.Add( button );

        Size size = Size;
        mOriginalSize = size;

        mbInitialized = true;
        mbFirstResize = false;
        // A collapse requested earlier only set the flag. Resetting the flag to false lets the
        // setter see a real change, so it shrinks the box now.
        if ( mbCollapsed )
        {
          mbCollapsed = false;
          Collapsed = true;
        }
      }
    }

    protected override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
      const String SPACES = "       ";
      // Assigning Text below raises TextChanged again; mbUpdating stops that nested call from
      // adding the prefix a second time.
      if ( !mbUpdating )
      {
        mbUpdating = true;
        String boxText = this.Text;
        // Adds seven spaces unless the text already starts with them, so "Options" becomes "
        // Options".
        if ( boxText.IndexOf( SPACES ) != 0 )
        {
          this.Text = String.Format( "{0}{1}", SPACES, boxText );
        }

        mbUpdating = false;
      }
    }

    private void collapseButton_Click( object sender, EventArgs e )
    {
      Collapsed = ( mbCollapsed == false ) ? true : false;
    }

    private Button mCollapseButton;
    private bool mbCollapsed;
    private bool mbUpdating;

    private bool mbInitialized;
    private bool mbFirstResize;
    private Size mOriginalSize;

  }
}
