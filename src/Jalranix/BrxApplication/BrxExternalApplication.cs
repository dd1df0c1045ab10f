using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxApplication
{
	/// <summary>
	/// This class is the access point for all revit-external applications
	/// </summary>
	public abstract class BrxExternalApplication
	{
		public BrxExternalApplication()
		{
		}

		/// <summary>
		/// This method gets called if a new command is started that originates from this application
		/// </summary>
		public abstract ResultStatus commandStarted();

		/// <summary>
		/// This method gets called if a command ended that originates from this application
		/// </summary>
		public abstract ResultStatus commandEnded();

		/// <summary>
		/// This method returns the name of application
		/// </summary>
		public abstract string name();

		/// <summary>
		/// This method returns the module that is governig this application
		/// </summary>
		public abstract Modules module();

		/// <summary>
		/// Registers the application's external objects with the data manager services.
		/// </summary>
		public abstract ResultStatus registerObjects();

		/// <summary>
		/// Called when the UI language is changed, so the application reloads its localized text.
		/// </summary>
		public abstract ResultStatus UILanguageChanged();

		/// <summary>
		/// Returns the internationalization manager the derived application uses for its localized
		/// resources.
		/// </summary>
		public abstract BrxInternationalizationManager getInternationalizationManager();

		/// <summary>
		/// Lets the application verify its family files.
		/// </summary>
		public abstract ResultStatus checkFamilyFiles();
	}
}
