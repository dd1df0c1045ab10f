namespace Jalranix.DrxDataManagers
{
	/// <summary>
	/// The data layer's factory as the UI side sets it up; the Drx family overrides none of the
	/// cell makers.
	/// </summary>
	public class DrxUiFactory : DrxDbFactory
	{
		protected static DrxUiFactory mInstanceUi = null;

		public DrxUiFactory() : base()
		{
		}

		/// <summary>
		/// Creating the UI instance also sets the base data-layer instance, so both singletons
		/// refer to the same object.
		/// </summary>
		public static DrxUiFactory instanceUi()
		{
			if (mInstanceUi == null)
			{
				mInstanceUi = new DrxUiFactory();
				DrxDbFactory.mInstanceDb = mInstanceUi;
			}
			return mInstanceUi;
		}
	}
}
