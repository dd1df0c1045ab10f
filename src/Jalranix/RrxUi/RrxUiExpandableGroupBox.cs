/*
 * A GroupBox that collapses to a thin strip showing only a small +/- button at its top left. The
 * button is created on the first size change, not in the constructor. Until then, setting
 * Collapsed only records the flag, and that first size change applies it. Collapsing shrinks the
 * TableLayoutPanel row if the box sits in one, or else the box itself, and remembers the taller
 * size for expanding. Caption text is padded with spaces so the button does not cover it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
	public class RrxUiExpandableGroupBox : System.Windows.Forms.GroupBox
	{
        /// <summary>
        /// Stays null until the first OnSizeChanged creates it.
        /// </summary>
        private Button mCollapseButton = null;
        /// <summary>
        /// Can be true before the button exists; OnSizeChanged then applies the collapse.
        /// </summary>
        private bool mbCollapsed = false;
        /// <summary>
        /// Re-entry guard, because OnTextChanged sets Text, which raises OnTextChanged again.
        /// </summary>
        private bool mbUpdating = false;
        private bool mbInitialized = false;
        /// <summary>
        /// While this is true, the Collapsed setter changes only the flag, since the button it
        /// sizes against does not exist yet.
        /// </summary>
        private bool mbFirstResize = true;
        /// <summary>
        /// The expanded size to restore. Collapsing only ever raises the saved height.
        /// </summary>
        private Size mOriginalSize;

        #region Constructors
        public RrxUiExpandableGroupBox()
            : base()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Same effect as clicking the button.
        /// </summary>
        public void toggleExpandState()
        {
            this.Collapsed = this.mbCollapsed ? false : true;
        }

        public void expand()
        {
            this.Collapsed = false;
        }

        public void collapse()
        {
            this.Collapsed = true;
        }

        #endregion

        #region Properties

        public bool Collapsed
        {
            get { return this.mbCollapsed; }
            set
            {
                // Setting the current value does nothing.
                if (this.mbCollapsed != value)
                {
                    if (!this.mbFirstResize)
                    {
                        TableLayoutPanel pnl = this.Parent as TableLayoutPanel;

                        if (pnl != null)
                        {
                            int row = pnl.GetRow(this);

                            // For a row outside 0 to RowCount-1, the setter returns early, so the
                            // flag and button text stay as they were.
                            if (row >= 0 && row < pnl.RowCount)
                            {
                                RowStyle style = pnl.RowStyles[row];

                                if (value == true)
                                {
                                    // Example: a 150-pixel box collapsed to 30 keeps 150 saved.
                                    // Collapsing again from a smaller height does not overwrite
                                    // it.
                                    if (this.mOriginalSize.Height < this.Size.Height)
                                    {
                                        this.mOriginalSize = this.Size;
                                    }

                                    // The collapsed height is the button height plus 10, so 30 for
                                    // the 20-pixel button.
                                    style.Height = this.mCollapseButton.Height + 10;
                                }
                                else
                                {
                                    // Expanding sets the row back to the saved height.
                                    style.Height = this.mOriginalSize.Height ;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (value == true)
                            {
                                if (this.mOriginalSize.Height < this.Size.Height)
                                {
                                    this.mOriginalSize = this.Size;
                                }
                                // Without a table parent, the box itself is resized and keeps its
                                // width.
                                this.Size = new Size(this.Size.Width, this.mCollapseButton.Height + 10);
                            }
                            else
                            {
                                if (this.Size.Width <= 0)
                                {
                                    this.mOriginalSize = this.Size;
                                }
                                this.Size = this.mOriginalSize;
                            }
                        }
                    }

                    // The flag changes only after the resizing above has run or been skipped.
                    this.mbCollapsed = value;

                    if (this.mCollapseButton != null)
                    {
                        if (value == true)
                        {
                            // "+" marks a collapsed box that can be expanded, "-" an expanded one.
                            this.mCollapseButton.Text = "+";
                        }
                        else
                        {
                            this.mCollapseButton.Text = "-";
                        }
                    }
                }
            }
        }

        #endregion

        #region Overridden Methods
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);

            // One-time setup on the first size change.
            if (this.mbFirstResize == true)
            {
                //
                //	Create a Collapse Button
                //
                this.mCollapseButton = new Button();
                this.mCollapseButton.Size = new System.Drawing.Size( 20, 20 );
                // At (6,0) the button sits on the caption line, which is why OnTextChanged pads
                // the text.
                this.mCollapseButton.Location = new Point( 6,0 );
                this.mCollapseButton.Text = "-";
                this.mCollapseButton.Click += new EventHandler(this.collapseButton_Click);

                this.Controls.Add( this.mCollapseButton );

                // The size at the first resize becomes the expanded size.
                this.mOriginalSize = this.Size;
                this.mbInitialized = true;
                this.mbFirstResize = false;
                // The flag is cleared first so the setter sees a change and collapses now that the
                // button exists.
                if (this.mbCollapsed)
                {
                    this.mbCollapsed = false;
                    this.Collapsed = true;
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (this.mbUpdating == false)
            {
                this.mbUpdating = true;
                string lpText = this.Text;

                // Padding is added only when the text does not already start with seven spaces.
                // "Options" becomes "       Options", and the re-entrant set is blocked by
                // mbUpdating.
                if (lpText.IndexOf("       ") != 0)
                {
                    this.Text = String.Format( "       {0}", lpText );
                }

                this.mbUpdating = false;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Same toggle as toggleExpandState.
        /// </summary>
        private void collapseButton_Click(object sender, System.EventArgs e)
        {
            this.Collapsed = (this.mbCollapsed == true) ? false : true;
        }

        #endregion
	}
}
