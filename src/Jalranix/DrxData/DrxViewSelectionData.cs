using System;

namespace Jalranix.DrxData
{
    /// <summary>
    /// The views chosen in a views selection dialog, or only the current view.
    /// </summary>
    public class DrxViewSelectionData : IDisposable
    {
        private readonly DrxElementIdArray mViewSelection = new DrxElementIdArray();
        private bool mbCurrentViewOnly;

        public DrxElementIdArray ViewSelection
        {
            get { return mViewSelection; }
        }

        public bool CurrentViewOnly
        {
            get { return mbCurrentViewOnly; }
            set { mbCurrentViewOnly = value; }
        }

        public void Dispose()
        {
            mViewSelection.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
