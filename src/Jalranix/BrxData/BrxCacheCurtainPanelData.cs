/*
 * Cache data for curtain panels: each panel entry holds a host id, a list of insert records and a
 * computed flag. Each insert record pairs an element id with a list of opening solids. Both
 * classes release their owned id objects through the dispose pattern.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Runtime.ExceptionServices;

    /// <summary>
    /// Holds one insert's element id, allocated here and disposed with this object, and the opening
    /// solids that callers add to the list.
    /// </summary>
    public class BrxCacheCurtainPanelInsertData : IDisposable
    {
        private readonly BrxElementId mElementId = new BrxElementId();
        private readonly List<Jalranix.BrxGeometry.BrxSolid> mOpeningBodies = new List<Jalranix.BrxGeometry.BrxSolid>();

        private void cleanup()
        {
        }

        public BrxElementId ElementId => mElementId;

        public List<Jalranix.BrxGeometry.BrxSolid> OpeningBodies => mOpeningBodies;

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
                }
                finally
                {
                    // Runs even if cleanup throws.
                    mElementId.Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class BrxCacheCurtainPanelData : BrxCacheHostElementData
    {
        /// <summary>
        /// Allocated once and never replaced. Callers change it through the BrxElementId it
        /// exposes, and Dispose releases it after the base.
        /// </summary>
        private readonly BrxElementId mHostId = new BrxElementId();
        private readonly List<BrxCacheCurtainPanelInsertData> mInserts = new List<BrxCacheCurtainPanelInsertData>();
        private bool mComputed;

        private void cleanup()
        {
            mInserts.Clear();
        }

        public BrxElementId HostId => mHostId;

        public List<BrxCacheCurtainPanelInsertData> Inserts => mInserts;

        public bool Computed
        {
            set => mComputed = value;
            get => mComputed;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Clears the inserts, then runs the base disposal, then disposes the host id.
                    // Each step is in a finally block so a throw does not skip the later ones.
                    cleanup();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        mHostId.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
