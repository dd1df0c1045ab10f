using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxApplication
{
	/// <summary>
	/// This class is the access point for all revit-external applications
	/// </summary>
	public abstract class DrxExternalApplication
	{
		public DrxExternalApplication()
		{
		}

		/// <summary>
		/// This method gets called if a new command is started that originates from this application
		/// Derived applications should overwrite this method to do there message handling, if required
		/// </summary>
		/// <returns></returns>
		public abstract ResultStatus commandStarted();

		/// <summary>
		/// This method gets called if a command ended that originates from this application
		/// Derived applications should overwrite this method to do there message handling, if required
		/// </summary>
		/// <returns></returns>
		public abstract ResultStatus commandEnded();

		/// <summary>
		/// This method returns the name of application
		/// Derived applications must overwrite this method
		/// </summary>
		/// <returns></returns>
		public abstract string name();

		/// <summary>
		/// This method returns the module that is governig this application
		/// Derived applications must overwrite this method
		/// </summary>
		/// <returns></returns>
		public abstract Modules module();

		/// <summary>
		/// This method is called by the DRX DataManagerServices, when they
		/// are trying to serialize or deserialize external object. In derived
		/// classes the external objects must be registered by calling DRX 
		/// DataManagerServices
		/// </summary>
		/// <returns></returns>
		public abstract ResultStatus registerObjects();

		/// <summary>
		/// This method is called by the DRX DataManagerServices, when the
		/// UI language is changed. In the method, a new DrxDataResourceManager
		/// must be instantiated and added.
		/// </summary>
		/// <returns></returns>
		public abstract ResultStatus UILanguageChanged();

		/// <summary>
		/// Returns the internationalization manager the derived application uses for its localized
		/// resources.
		/// </summary>
		public abstract DrxInternationalizationManager getInternationalizationManager();

		/// <summary>
		/// Lets the application verify its family files; the meaning of the returned status is up
		/// to the derived class.
		/// </summary>
		public abstract ResultStatus checkFamilyFiles();
	}
}
