/*
 * A custom algorithm whose init, run and end call the base and then report kOk whatever the base
 * returns. BrxAlgorithmStandard initializes the custom algorithms held in its custom array, and it
 * runs that array after its standard step. Until a subclass overrides them, process reports
 * kNotImplementedYet and getOptionsData returns null.
 */
using Jalranix.BrxData;
using Jalranix.BrxEnums;

namespace Jalranix.BrxDataManagers
{
	public class BrxAlgorithmCustom : BrxAlgorithmArray
	{
		protected BrxAlgorithmStandard mAlgorithmStandard;

		protected BrxCustomData mOptionsData;

		protected int mnType;

		public BrxAlgorithmStandard AlgorithmStandard
		{
			get { return this.mAlgorithmStandard; }
			set { this.mAlgorithmStandard = value; }
		}

		public int Type
		{
			get { return this.mnType; }
			set { this.mnType = value; }
		}

		public BrxAlgorithmCustom()
		{
			this.mAlgorithmStandard = null;
			this.mOptionsData = null;
			// -1 means no type has been set yet.
			this.mnType = -1;
		}

		public override ResultStatus init()
		{
			base.init();
			return ResultStatus.kOk;
		}

		public override ResultStatus run()
		{
			base.run();
			return ResultStatus.kOk;
		}

		public override ResultStatus end()
		{
			base.end();
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Default reports kNotImplementedYet; subclasses override it to take part in processing.
		/// </summary>
		public virtual ResultStatus process(ProcessType processType, object data)
		{
			return ResultStatus.kNotImplementedYet;
		}

		public virtual BrxCustomData getOptionsData()
		{
			return null;
		}
	}
}
