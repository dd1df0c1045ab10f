/*
 * Holds one optional level id behind the dispose pattern, whose cleanup is empty.
 */
namespace Jalranix.BrxData
{
    using global::System;

    public class BrxCacheLevelData : IDisposable
    {
        /// <summary>
        /// Null until assigned through LevelId.
        /// </summary>
        private BrxElementId mLevelId;

        public BrxCacheLevelData()
        {
            mLevelId = null;
        }

        private void cleanup()
        {
        }

        public BrxElementId LevelId
        {
            get => mLevelId;
            set => mLevelId = value;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
