using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// A check box with a push button at its right edge, the control behind
    /// RrxUiCheckBoxButtonEditingControl.
    /// </summary>
    public class RrxUiCheckBoxButtonControl : UserControl
    {
        /// <summary>
        /// Raised whenever the check box is checked or unchecked.
        /// </summary>
        public event EventHandler CheckBoxCheckedChanged;

        /// <summary>
        /// Raised when the button is clicked.
        /// </summary>
        public event EventHandler ButtonClicked;

        private System.Windows.Forms.Button mButton;
        private System.Windows.Forms.CheckBox mCheckBox;

        public RrxUiCheckBoxButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the state of the check box.
        /// </summary>
        public bool CheckBoxChecked
        {
            get { return this.mCheckBox.Checked; }
            set { this.mCheckBox.Checked = value; }
        }

        /// <summary>
        /// Gets or sets the text on the face of the button.
        /// </summary>
        public string ButtonText
        {
            get { return this.mButton.Text; }
            set { this.mButton.Text = value; }
        }

        /// <summary>
        /// Gets or sets the font of the button.
        /// </summary>
        public Font ButtonFont
        {
            get { return this.mButton.Font; }
            set { this.mButton.Font = value; }
        }

        /// <summary>
        /// Sizes the button to the width of btnRect and puts it at the right edge; the check box
        /// keeps the rest. Returns the button width.
        /// </summary>
        public int setButtonWidth(Rectangle btnRect)
        {
            int width = btnRect.Width;
            if (width > this.Size.Width)
            {
                width = this.Size.Width - 2;
            }
            int checkWidth = this.Size.Width - width - 2;
            this.mButton.MinimumSize = new Size(width, this.Size.Height - 2);
            this.mButton.Size = new Size(width, this.Size.Height - 2);
            this.mButton.Location = new Point(checkWidth, 0);
            this.mCheckBox.Size = new Size(checkWidth, this.Size.Height - 2);
            this.mCheckBox.Location = new Point(2, 0);
            return width;
        }

        private void InitializeComponent()
        {
            this.mButton = new System.Windows.Forms.Button();
            this.mCheckBox = new System.Windows.Forms.CheckBox();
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
            // mCheckBox
            // 
            this.mCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mCheckBox.Location = new System.Drawing.Point(2, 0);
            this.mCheckBox.Name = "mCheckBox";
            this.mCheckBox.Size = new System.Drawing.Size(41, 20);
            this.mCheckBox.TabIndex = 1;
            this.mCheckBox.CheckedChanged += new System.EventHandler(this.mCheckBox_CheckedChanged);
            // 
            // RrxUiCheckBoxButtonControl
            // 
            this.Controls.Add(this.mCheckBox);
            this.Controls.Add(this.mButton);
            this.MinimumSize = new System.Drawing.Size(70, 21);
            this.Name = "RrxUiCheckBoxButtonControl";
            this.Size = new System.Drawing.Size(70, 21);
            this.ResumeLayout(false);
        }

        private void mCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EventHandler handler = this.CheckBoxCheckedChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void mButton_Click(object sender, EventArgs e)
        {
            EventHandler handler = this.ButtonClicked;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
