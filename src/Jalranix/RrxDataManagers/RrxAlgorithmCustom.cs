/*
 * Extends the array algorithm base with a standard-algorithm reference, an options object and an
 * integer type code; init, run and end forward to the base and return kOk whatever the base
 * returns.
 */
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using System;
using System.Runtime.ExceptionServices;

namespace Jalranix.RrxDataManagers
{
	public class RrxAlgorithmCustom : RrxAlgorithmArray
	{
		protected RrxAlgorithmStandard mAlgorithmStandard;

		protected RrxCustomData mOptionsData;

		protected int mnType;

		public RrxAlgorithmStandard AlgorithmStandard
		{
			get
			{
				return this.mAlgorithmStandard;
			}
			set
			{
				this.mAlgorithmStandard = value;
			}
		}

		public int Type
		{
			get
			{
				return this.mnType;
			}
			set
			{
				this.mnType = value;
			}
		}

		public RrxAlgorithmCustom()
		{
			// flag stays false only if an assignment throws; then the finally block calls
			// base.Dispose(true) before the exception propagates.
			bool flag = false;
			try
			{
				this.mAlgorithmStandard = null;
				this.mOptionsData = null;
				this.mnType = -1;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns null rather than mOptionsData; derived classes can override it.
		/// </summary>
		public virtual RrxCustomData getOptionsData()
		{
			return null;
		}

		public override ResultStatus init()
		{
			base.init();
			return ResultStatus.kOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(true);
			}
			else
			{
				base.Dispose(false);
			}
		}

		public override ResultStatus run()
		{
			base.run();
			return ResultStatus.kOk;
		}
	}
}
