using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
	/// <summary>
	/// What an update is run for.
	/// </summary>
	public class DrxUpdateContextData
	{
		protected ElementId mElementId;

		public DrxUpdateContextData()
		{
			this.mElementId = null;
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
