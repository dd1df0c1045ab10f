/*
 * A composite control with a text box on the left and a button on the right. It re-raises the text
 * box's TextChanged and Validated events and the button's Click as its own events, passing the
 * inner control as sender. It keeps one colour pair for editable text and one for read-only text;
 * TextReadOnly chooses which pair the text box shows, and each colour setter takes effect only
 * while its pair is active. Tooltips follow the text box content and the button caption, and
 * setButtonWidth re-lays out both children from the control's current size.
 */
#nullable disable

using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Jalranix.BrxUi
{
	public class BrxUiTextBoxButtonControl : UserControl
	{
        public event System.EventHandler TextBoxTextChanged;
        public event System.EventHandler TextBoxValidated;
        public event System.EventHandler ButtonClicked;

        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mButton;
		private System.Windows.Forms.TextBox mTextBox;
		private System.Windows.Forms.ToolTip mToolTip;

        /// <summary>
        /// These are the stored colours; the text box shows either the normal pair or the read-only
        /// pair, depending on its ReadOnly state.
        /// </summary>
        private Color mBackColor;
        private Color mForeColor;
        private Color mBackColorRO;
        private Color mForeColorRO;

		public BrxUiTextBoxButtonControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            mBackColor = SystemColors.Window;
            mForeColor = SystemColors.WindowText;
            mBackColorRO = SystemColors.Window;
            mForeColorRO = SystemColors.GrayText;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( Boolean disposing )
		{
            // The tooltip is created with components, so disposing components also disposes the
            // tooltip; the finally makes base disposal run even if that throws.
            if (disposing)
            {
                try
                {
                    if (null != components) {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else {
                base.Dispose(disposing);
            }
        }

        public string TextBoxValue {
            get { return mTextBox.Text; }
            // The TextChanged handler also refreshes this tooltip, so typed text updates it too.
            set { mTextBox.Text = value;
                  mToolTip.SetToolTip(mTextBox, value); }
        }

        public string ButtonText {
            get { return mButton.Text; }
            set { mButton.Text = value;
                  mToolTip.SetToolTip(mButton, value); }
        }

        public Font TextFont {
            get { return mTextBox.Font; }
            set { mTextBox.Font = value; }
        }

        public Boolean TextReadOnly {
            [return: MarshalAs(UnmanagedType.Bool)]
            get { return mTextBox.ReadOnly; }
            [param: MarshalAs(UnmanagedType.Bool)]
            set { mTextBox.ReadOnly = value;
                  if (!value)
                  {
                      mTextBox.BackColor = mBackColor;
                      mTextBox.ForeColor = mForeColor;
                  }
                  else
                  {
                      mTextBox.BackColor = mBackColorRO;
                      mTextBox.ForeColor = mForeColorRO;
                  }
            }
        }

        public Boolean ButtonEnabled {
            [return: MarshalAs(UnmanagedType.Bool)]
            get { return mButton.Enabled; }
            [param: MarshalAs(UnmanagedType.Bool)]
            set { mButton.Enabled = value; }
        }

        /// <summary>
        /// Neither colour override calls the base property. The value is kept locally and shown
        /// only on the text box while it is editable, so the UserControl's own colours stay
        /// unchanged.
        /// </summary>
        public override Color BackColor {
            get { return mBackColor; }
            set { mBackColor = value;
                  if (!mTextBox.ReadOnly)
                  {
                      mTextBox.BackColor = value;
                      mTextBox.Invalidate();
                  }
            }
        }

        public override Color ForeColor {
            get { return mForeColor; }
            set { mForeColor = value;
                  if (!mTextBox.ReadOnly)
                  {
                      mTextBox.ForeColor = value;
                      mTextBox.Invalidate();
                  }
            }
        }

        public Color BackColorReadOnly {
            get { return mBackColorRO; }
            set { mBackColorRO = value;
                  if (mTextBox.ReadOnly)
                  {
                      mTextBox.BackColor = value;
                      mTextBox.Invalidate();
                  }
            }
        }

        public Color ForeColorReadOnly {
            get { return mForeColorRO; }
            set { mForeColorRO = value;
                  if (mTextBox.ReadOnly)
                  {
                      mTextBox.ForeColor = value;
                      mTextBox.Invalidate();
                  }
            }
        }

        /// <summary>
        /// Sizes the button and gives the rest of the width to the text box. A width above the
        /// control width becomes the control width minus 2, and a negative width asks for the
        /// measured caption width plus 6. Example on a 70 by 21 control: -1 with a caption
        /// measuring 15 gives 21, so the text box is 49 wide and the button starts at x 49, both 19
        /// high. If the caption is not narrower than the control, the negative input plus 6 is used
        /// instead. Returns the width applied.
        /// </summary>
        public int setButtonWidth(int width) {
            if (width > this.Size.Width)
                width = this.Size.Width - 2;

            if (width < 0) {
                Size textRenderedSize =
                 TextRenderer.MeasureText(mButton.Text,mButton.Font);
                if (textRenderedSize.Width < this.Size.Width)
                    width = textRenderedSize.Width;
                width += 6;
            }

            int textWidth = (this.Size.Width - width);
            mButton.Size = new Size(width,this.Size.Height - 2);
            mButton.MinimumSize = new Size(width,this.Size.Height - 2);
            mButton.Location = new Point(textWidth,0);
              
            mTextBox.Size = new Size(textWidth,this.Size.Height - 2);
            mTextBox.Location = new Point(0,0);
                           
            return width;
        }

        /// <summary>
        /// The anchors keep the button on the right and let the text box stretch when the control
        /// is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mButton = new System.Windows.Forms.Button();
            this.mTextBox = new System.Windows.Forms.TextBox();
            this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // mButton
            // 
            this.mButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.mButton.Location = new System.Drawing.Point(45, 0);
            this.mButton.MinimumSize = new System.Drawing.Size(5, 5);
            this.mButton.Name = "mButton";
            this.mButton.Size = new System.Drawing.Size(26, 20);
            this.mButton.TabIndex = 0;
            this.mButton.Text = "...";
            this.mButton.UseVisualStyleBackColor = true;
            this.mButton.Click += new System.EventHandler(this.mButton_Click);
            // 
            // mTextBox
            // 
            this.mTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Left
            | System.Windows.Forms.AnchorStyles.Right);
            this.mTextBox.Location = new System.Drawing.Point(0, 0);
            this.mTextBox.Name = "mTextBox";
            this.mTextBox.Size = new System.Drawing.Size(46, 20);
            this.mTextBox.TabIndex = 1;
            this.mTextBox.TextChanged += new System.EventHandler(this.mTextBox_TextChanged);
            this.mTextBox.Validated += new System.EventHandler(this.mTextBox_Validated);
            // 
            // BrxUiTextBoxButtonControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mTextBox);
            this.Controls.Add(this.mButton);
            this.MinimumSize = new System.Drawing.Size(70, 21);
            this.Name = "BrxUiTextBoxButtonControl";
            this.Size = new System.Drawing.Size(70, 21);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Subscribers run before the tooltip is updated, and the sender they receive is the text
        /// box, not this control.
        /// </summary>
        private void mTextBox_TextChanged(object sender, System.EventArgs e) {
            if (null != TextBoxTextChanged)
                TextBoxTextChanged(sender,e);
            mToolTip.SetToolTip(mTextBox,mTextBox.Text);
        }

        private void mTextBox_Validated(object sender, EventArgs e) {
            if (null != TextBoxValidated)
                TextBoxValidated(sender,e);
        }

        private void mButton_Click(object sender, System.EventArgs e) {
            if (null != ButtonClicked)
                ButtonClicked(sender,e);
        }

    }
}
