// Revit API stand-in: members part 013 calls.
// Also plain stand-ins for outside code: the Excel automation variant (COleVariant) that the
// Room Book output managers keep pointers to, and the WPF interop host (ElementHost).

/// <summary>Excel automation variant: an opaque value the output managers point to.</summary>
public struct COleVariant
{
    private long mData;
}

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
