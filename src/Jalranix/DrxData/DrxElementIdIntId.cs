/*
 * Extends the element id wrapper with a second integer, Id2, so an element and a number can be
 * stored and ordered as one value. Ordering compares the element ids first and uses Id2 only to
 * break ties.
 */
using System;
using Autodesk.Revit.DB;
using System.Runtime.ExceptionServices;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
    public class DrxElementIdIntId : DrxElementId
    {
        #region Private Members

        private int mnId2;

        #endregion

        #region Constructor & Destructor

        public DrxElementIdIntId(Autodesk.Revit.DB.ElementId id, int n)
            : base(id) 
        {
            try
            {
                mnId2 = n;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        private void disposeManaged()
        {
        }

        #endregion

        #region Overridden IComparable

        /// <summary>
        /// Anything that is not a DrxElementIdIntId, including null, makes this instance sort after
        /// it. The other side's raw ElementId goes to the base comparison, which returns 1 at once
        /// if that id is null. Example: (7, 2) against (7, 5) ties on the id and then falls to
        /// compare(2, 5).
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            DrxElementIdIntId objDrxElement = obj as DrxElementIdIntId;
            if (objDrxElement == null)
                return 1;

            int val = base.CompareTo(objDrxElement.mElementId);
            if (val != 0)
                return val;

            return (int)DrxUtilDb.compare(this.mnId2, objDrxElement.mnId2);
        }

        #endregion

        #region Properties

        public int Id2 { get { return this.mnId2; } set { this.mnId2 = value; } }

        #endregion

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.disposeManaged();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        #endregion
    }
}
