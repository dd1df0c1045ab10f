/*
 * Records the tick count at creation and reports whether more milliseconds than the updater
 * manager's UpdateMaxTime have passed since then. It also carries the id of the element being
 * updated, which stays null until set.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	public class BrxUpdateContextData
	{
		protected int mClock;
		protected ElementId mElementId;

        public BrxUpdateContextData()
        {
			this.mClock = Environment.TickCount;
			this.mElementId = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
        public bool isUpdateMaxTimeOver()
        {
			return Environment.TickCount - this.mClock > BrxUpdaterManager.instance().UpdateMaxTime;
		}

		public ElementId ElementId
        {
            get
            {
				return this.mElementId;
			}
            set
            {
				this.mElementId = value;
			}
        }
	}
}
