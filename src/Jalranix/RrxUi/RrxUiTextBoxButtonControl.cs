using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
    /// <summary>
    /// Defines a custom control that is a hybrid combination of a 
    /// Windows Textbox and Button.
    /// </summary>
    public class RrxUiTextBoxButtonControl : UserControl
	{
        #region Class EventHandlers

        /// <summary>
        /// Event Handler for registered subscribers to textbox change
        /// </summary>
        /// <remarks>This event occurs whenever the contents of the textbox are changed. This means
        /// each time the user interacts with the control, the event will be triggered for each
        /// character added or deleted.</remarks>
        public event EventHandler TextBoxTextChanged;

        /// <summary>
        /// Event Handler for registered subscribers to textbox validated.
        /// </summary>
        /// <remarks>This event occurs at the time the textbox control is validated.</remarks>
        public event EventHandler TextBoxValidated;

        /// <summary>
        /// Event Handler for registered subscribers to Button Clicked events.
        /// </summary>
        /// <remarks>This event occurs at the time the button control is clicked.</remarks>
        public event EventHandler ButtonClicked;

        protected void raise_TextBoxTextChanged(object sender, EventArgs e)
        {
            // The handler is copied first so a subscriber removed between the null check and the
            // call does not cause a null reference.
            EventHandler handler = this.TextBoxTextChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_TextBoxValidated(object sender, EventArgs e)
        {
            EventHandler handler = this.TextBoxValidated;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void raise_ButtonClicked(object sender, EventArgs e)
        {
            EventHandler handler = this.ButtonClicked;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion // End of "Class EventHandlers"
        
        #region Member Data

        private System.Windows.Forms.Button mButton;
        private System.Windows.Forms.TextBox mTextBox;

        private System.ComponentModel.IContainer components;

        System.Windows.Forms.ToolTip mToolTip;

        /// <summary>
        /// These hold the colours for the editable and read-only states separately, so switching
        /// TextReadOnly can restore the right pair.
        /// </summary>
        System.Drawing.Color mBackColor;
        System.Drawing.Color mForeColor;
        System.Drawing.Color mBackColorRO;
        System.Drawing.Color mForeColorRO;

        #endregion // End of "Member Data"

        #region Constructors / Destructor

        /// <summary>
        /// Designer setup must come first, because the properties below use the text box and tool
        /// tip it creates.
        /// </summary>
        public RrxUiTextBoxButtonControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set up the default colors
            this.mBackColor = System.Drawing.SystemColors.Window;
            this.mForeColor = System.Drawing.SystemColors.WindowText;
            this.mBackColorRO = System.Drawing.SystemColors.Window;
            this.mForeColorRO = System.Drawing.SystemColors.GrayText;
        }

        #region IDisposable Interface Methods
        // The bulk of the clean-up code is implemented in Dispose(bool)

        #endregion // End of "IDisposable Interface Methods"

        protected override void Dispose (bool fDisposing)
        {
            if (fDisposing)
            {
                try
                {
                    // Disposing the container also disposes the tool tip created with it; the base
                    // is disposed even if this throws.
                    cleanup();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void cleanup()
        {
            if( components != null )
                components.Dispose();
        }

        #endregion // End of Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the text assigned to the textbox contained within our control.
        /// </summary>
        public string TextBoxValue
        {
            get { return this.mTextBox.Text; }
            // The tool tip mirrors the text so long values can be read in full.
            set 
            { 
                this.mTextBox.Text = value; 
                //suporting tooltips
                this.mToolTip.SetToolTip(this.mTextBox, value);
            }
        }

        /// <summary>
        /// Gets or sets the text displayed on the face of the Button within our control
        /// </summary>
        public string ButtonText
        {
            get { return this.mButton.Text; }
            set 
            { 
                this.mButton.Text = value; 
                //suporting tooltips
                this.mToolTip.SetToolTip(this.mButton, value);
            }
        }

        /// <summary>
        /// Gets or sets the font used within our control
        /// </summary>
        public System.Drawing.Font TextFont
        {
            get { return this.mTextBox.Font; }
            set { this.mTextBox.Font = value; }
        }

        /// <summary>
        /// Gets or sets the read only state of the textbox
        /// </summary>
        public bool TextReadOnly
        {
            get { return this.mTextBox.ReadOnly; }
            set 
            { 
                // Applies the stored colour pair for the new state rather than the current
                // colours.
                this.mTextBox.ReadOnly = value; 
                if( value ) 
                {
                    this.mTextBox.BackColor = this.mBackColorRO;
                    this.mTextBox.ForeColor = this.mForeColorRO;
                } 
                else 
                {
                    this.mTextBox.BackColor = this.mBackColor;
                    this.mTextBox.ForeColor = this.mForeColor;
                }
            }
        }

        /// <summary>
        /// Gets or sets the enabled state of the button
        /// </summary>
        public bool ButtonEnabled
        {
            get { return this.mButton.Enabled; }
            set { this.mButton.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the background color 
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            // Returns the stored editable colour even when the text box currently shows the
            // read-only colour.
            get { return this.mBackColor; }
            set 
            {
                this.mBackColor = value;

                // N.B. only allow setting this if the textbox is not readonly
                if (this.mTextBox.ReadOnly == false)
                {
                    this.mTextBox.BackColor = value;
                    this.mTextBox.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the fore color 
        /// </summary>
        public override Color ForeColor
        {
            get { return this.mForeColor; }
            set 
            {
                this.mForeColor = value;

                // N.B. only allow setting this if the textbox is not readonly
                if (this.mTextBox.ReadOnly == false)
                {
                    this.mTextBox.ForeColor = value;
                    this.mTextBox.Invalidate();
                }
            }
        }

        public System.Drawing.Color BackColorReadOnly
        {
            get { return this.mBackColorRO; }
            set 
            {
                this.mBackColorRO = value;

                // N.B. only allow setting this if the textbox is readonly
                if (this.mTextBox.ReadOnly == true)
                {
                    this.mTextBox.BackColor = value;
                    this.mTextBox.Invalidate();
                }
            }
        }

        public System.Drawing.Color ForeColorReadOnly
        {
            get { return this.mForeColorRO; }
            set 
            {
                this.mForeColorRO = value;

                // N.B. only allow setting this if the textbox is readonly
                if (this.mTextBox.ReadOnly == true)
                {
                    this.mTextBox.ForeColor = value;
                    this.mTextBox.Invalidate();
                }
            }
        }
        #endregion // End of "Properties"

        // Allow us to auto adjust the sizing of the button to accomodate text changes
        // Width < 0 -- autosizing the button width, 0 width means just top the button to the far right 
        //              adjusting the corresponding textbox.
        public int setButtonWidth(int width)
        {
            int textWidth;
            if ( width > this.Size.Width )
            {
                // N.B. doesn't make much sense to allow button wider than overall control
                width = this.Size.Width - 2;
            }

            // A negative width sizes the button to its text plus 6 pixels; if the text is at least
            // as wide as the control, the 6 is added to the negative value.
            if ( width < 0 )
            {
                Size textSize = System.Windows.Forms.TextRenderer.MeasureText(this.mButton.Text, this.mButton.Font);
                if (textSize.Width < Size.Width)
                {
                    width = textSize.Width;
                }
                width = width + 6;
            }

            // The text box takes whatever width the button leaves, e.g. control 70 and button 26
            // gives a text box 44 wide with the button at X 44.
            textWidth = Size.Width - width;

            // Both are two pixels shorter than the control, and the minimum size keeps the button
            // from shrinking below this width.
            this.mButton.Size = new System.Drawing.Size(width, this.Size.Height-2);
            this.mButton.MinimumSize = new System.Drawing.Size(width, this.Size.Height-2);
            this.mButton.Location = new System.Drawing.Point(textWidth,0);
            this.mTextBox.Size = new System.Drawing.Size(textWidth, this.Size.Height-2);
            this.mTextBox.Location = new System.Drawing.Point(0,0);
            return width;
        }

        #region Windows Form Designer generated code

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
            this.mTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mTextBox.Location = new System.Drawing.Point(0, 0);
            this.mTextBox.Name = "mTextBox";
            this.mTextBox.Size = new System.Drawing.Size(46, 20);
            this.mTextBox.TabIndex = 1;
            this.mTextBox.TextChanged += new System.EventHandler(this.mTextBox_TextChanged);
            this.mTextBox.Validated += new System.EventHandler(this.mTextBox_Validated);
            // 
            // RrxUiTextBoxButtonControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mTextBox);
            this.Controls.Add(this.mButton);
            this.MinimumSize = new System.Drawing.Size(70, 21);
            this.Name = "RrxUiTextBoxButtonControl";
            this.Size = new System.Drawing.Size(70, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Event handlers


        /// <summary>
        /// Handler for textbox's text changed event. This notification needs to
        /// be forwared to any interested parties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Subscribers are told of the change before the tool tip is updated.
            this.raise_TextBoxTextChanged(sender, e);

            //Adjusting the tooltip
            this.mToolTip.SetToolTip(this.mTextBox, mTextBox.Text);
        }

        /// <summary>
        /// Handler for textbox's validated event. This notification needs to
        /// be forwared to any interested parties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTextBox_Validated(object sender, System.EventArgs e)
        {
            this.raise_TextBoxValidated(sender, e);
        }

        /// <summary>
        /// Handler for Button's clicked event. This notification needs to
        /// be forwared to any interested parties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mButton_Click(object sender, System.EventArgs e)
        {
            this.raise_ButtonClicked(sender, e);
        }


        #endregion

    }
}
