// Revit API stand-in: a plain stand-in for outside code: the WPF interop host (ElementHost).

namespace System.Windows.Forms.Integration
{
    /// <summary>
    /// Stand-in for the WPF interop host the Room Book quantities dialog puts Revit's preview
    /// control in: here a Windows Forms control that shows its one child, filled.
    /// </summary>
    public class ElementHost : Control
    {
        private Control mChild;

        public Control Child
        {
            get { return mChild; }
            set
            {
                if (mChild != null)
                    Controls.Remove(mChild);
                mChild = value;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    Controls.Add(value);
                }
            }
        }
    }
}
