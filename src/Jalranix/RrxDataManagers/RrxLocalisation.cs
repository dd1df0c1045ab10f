/*
 * Maps cultures to and from text codes and keeps per-culture caches of .NET resource managers for
 * the product's modules. RrxLocalisation translates between the Culture enum, CultureInfo locale
 * names, three-letter configuration codes and localized display names, and it remembers a UI
 * culture for each project. RrxResourceManagerProvider holds static maps from module to assembly
 * and from culture to module to RrxResourceManager, and it creates each manager on first request.
 * RrxResourceManager wraps one ResourceManager and one CultureInfo and returns strings with the
 * {MODULE} placeholder filled in through the provider. Overloads without an assembly rely on one
 * registered earlier for that module.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;


namespace Jalranix.RrxDataManagers
{
	public partial class RrxLocalisation
	{
        /// <summary>
        /// Map from project to culture, created lazily by the accessors below. It is keyed by
        /// RrxResourceManagerProvider's current project, so each project can have its own UI
        /// culture.
        /// </summary>
        private static RrxMap UiCultures = null;

                public static void ApplyCultureToForm(System.Globalization.CultureInfo cultureInfo, System.Windows.Forms.Form form)
                {
                        // Passes true for each of the nine flags of the fuller overload.
                        ApplyCultureToForm(cultureInfo, form, true, true, true, true, true, true, true, true, true);
                }
		
		public static Culture getCultureFromText(string text)
		{              
			if (null == text)
				return Culture.kInvalid;
                        
            // Matching ignores case and accepts either the locale name or the three-letter
            // configuration code. For example, "DE-DE" and "deu" both give kGerman, and the empty
            // string and "enu" both give kFirst.
            if (    (String.Compare(text, "", true) == 0)
                 || (String.Compare(text, "enu", true) == 0))
            {
                return Culture.kFirst;
            }
            if (    (String.Compare(text, "de-de", true) == 0)
                 || (String.Compare(text, "deu", true) == 0))
			{
				return Culture.kGerman;
			}
            if (    (String.Compare(text, "ru-ru", true) == 0)
                 || (String.Compare(text, "rus", true) == 0))
			{
				return Culture.kRussian;
			}
            if (    (String.Compare(text, "pl-pl", true) == 0)
                 || (String.Compare(text, "plk", true) == 0))
			{
				return Culture.kPolish;
			}
            if (    (String.Compare(text, "pt-br", true) == 0)
                 || (String.Compare(text, "ptb", true) == 0))
			{
				return Culture.kBrazil;
			}
            if (    (String.Compare(text, "fr-fr", true) == 0)
                 || (String.Compare(text, "fra", true) == 0))
            {
                return Culture.kFrench;
            }

			// Any text not listed above, such as "en-us", gives kInvalid.
			return Culture.kInvalid;
		}

		/// <summary>
		/// The inverse of getCultureFromText for locale names. kFirst and every unlisted culture,
		/// kInvalid included, give the empty string, which CultureInfo reads as the invariant
		/// culture.
		/// </summary>
		public static string getTextFromCulture(Culture culture)
		{
			if (culture == Culture.kFirst)
			{
				return "";
			}
			if (culture == Culture.kGerman)
			{
				return "de-de";
			}
			if (culture == Culture.kRussian)
			{
				return "ru-ru";
			}
			if (culture == Culture.kPolish)
			{
				return "pl-pl";
			}
			if (culture == Culture.kBrazil)
			{
				return "pt-br";
			}
            if (culture == Culture.kFrench)
            {
                return "fr-fr";
            }

			return "";
		}
        
		/// <summary>
		/// Returns the three-letter configuration codes that getCultureFromText also accepts.
		/// Unlisted cultures give the empty string, which getCultureFromText would read back as
		/// kFirst.
		/// </summary>
		public static string getTextForConfigFromCulture(Culture culture)
		{
			if (culture == Culture.kFirst)
			{
				return "enu";
			}
			if (culture == Culture.kGerman)
			{
				return "deu";
			}
			if (culture == Culture.kRussian)
			{
				return "rus";
			}
			if (culture == Culture.kPolish)
			{
				return "plk";
			}
			if (culture == Culture.kBrazil)
			{
				return "ptb";
			}
            if (culture == Culture.kFrench)
            {
                return "fra";
            }

			return "";
		}

		/// <summary>
		/// Returns the culture's display name from the base module's resources, with {MODULE}
		/// replaced. The result is empty when no base resource manager exists or the culture is
		/// unlisted.
		/// </summary>
		public static string getTextForUiFromCulture(Culture culture)
		{
			RrxResourceManager resMgr = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
			if (null == resMgr)
			{
				return "";
			}

			if (culture == Culture.kFirst)
			{
				string resID = "UI_AVAILABLE_CULTURE_ENU";
				
				return resMgr.getString(true, resID);
			}
			if (culture == Culture.kGerman)
			{
				string resID = "UI_AVAILABLE_CULTURE_DEU";
				return resMgr.getString(true, resID);
			}
			if (culture == Culture.kRussian)
			{
				string resID = "UI_AVAILABLE_CULTURE_RUS";
				return resMgr.getString(true, resID);
			}
			if (culture == Culture.kPolish)
			{
				string resID = "UI_AVAILABLE_CULTURE_PLK";
				return resMgr.getString(true, resID);
			}
			if (culture == Culture.kBrazil)
			{
				string resID = "UI_AVAILABLE_CULTURE_PTB";
				return resMgr.getString(true, resID);
			}
			if (culture == Culture.kFrench)
			{
				string resID = "UI_AVAILABLE_CULTURE_FRA";
				return resMgr.getString(true, resID);
			}

			return "";
		}

		public static Culture getUiCulture()
        {
            if (UiCultures == null)
                UiCultures = new RrxMap();
			
            if (UiCultures == null)
				return Culture.kInvalid;

			// Keyed by the current project, so switching projects with setCurrentProject switches
			// the culture returned. A project never given a culture gets kInvalid rather than a
			// default.
			object currentProjectToken = UiCultures.getValue(RrxResourceManagerProvider.getCurrentProject());
			if (currentProjectToken == null)
				return Culture.kInvalid;
			else
				return (Culture)currentProjectToken;
		}

		public static void setUiCulture(Culture culture)
        {
            if (UiCultures == null)
                UiCultures = new RrxMap();
            
            if (UiCultures == null)
				return;
			// Stored under the project that is current at call time, so setCurrentProject must
			// come first for the culture to reach the intended project.
			UiCultures.setValue(RrxResourceManagerProvider.getCurrentProject(), culture);
		}
	};
}



namespace Jalranix.RrxDataManagers
{
	/// <summary>
	/// Pairs one ResourceManager for a resource base name with the CultureInfo used for every
	/// lookup, so strings and bitmaps come from the same culture.
	/// </summary>
	public class RrxResourceManager : IDisposable
	{
		protected System.Resources.ResourceManager	mResMgr;
		protected System.Globalization.CultureInfo	mCultInfo;
		/// <summary>
		/// The resource base name; it is also quoted in the fallback text for missing strings.
		/// </summary>
		protected string mNameSpace;

		//ATTENTION: called from RrxResourceManagerProvider.GetResourceManager()!
		public RrxResourceManager(string nameSpace, System.Reflection.Assembly assembly, Culture culture)
		{
			mResMgr = null;
			mCultInfo = null;
			mNameSpace = nameSpace;

            // With a null or empty namespace, setCurrentResourceFile changes nothing. mResMgr then
            // stays null, and every string lookup reports the string as missing.
            setCurrentResourceFile(nameSpace, assembly, culture);
		}

		public RrxResourceManager(string nameSpace, System.Reflection.Assembly assembly)
		{
			mResMgr = null;
			mCultInfo = null;
			mNameSpace = nameSpace;

			// Uses the UI culture stored for the current project. If none is stored, kInvalid maps
			// to the empty locale name and so to the invariant culture.
			setCurrentResourceFile(nameSpace, assembly, RrxLocalisation.getUiCulture());

            GC.KeepAlive(this);
        }
        
		/// <summary>
		/// Disposes the manager and the culture only if their runtime types implement IDisposable;
		/// the fields themselves stay set.
		/// </summary>
		private void cleanup()
		{

            System.Resources.ResourceManager resourceManager = mResMgr;
            if (resourceManager != null)
            {
                IDisposable disposable = resourceManager as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            System.Globalization.CultureInfo cultureInfo = mCultInfo;
            if (cultureInfo != null)
            {
                IDisposable disposable = cultureInfo as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            GC.KeepAlive(this);
        }

		/// <summary>
		/// Both fields are replaced only when nameSpace is non-empty. The ResourceManager
		/// constructor rejects a null assembly with an ArgumentNullException.
		/// </summary>
		public void setCurrentResourceFile(string nameSpace, System.Reflection.Assembly assembly, Culture culture)
		{
			if (!string.IsNullOrEmpty(nameSpace))
			{
                System.Resources.ResourceManager resMgr = mResMgr;
                if (null != resMgr)
                {
                    IDisposable disposable = resMgr as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
				mResMgr = new System.Resources.ResourceManager(nameSpace, assembly);

                System.Globalization.CultureInfo cultInfo = mCultInfo;
                if (null != cultInfo)
                {
                    IDisposable disposable = cultInfo as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                mCultInfo = new System.Globalization.CultureInfo(RrxLocalisation.getTextFromCulture(culture));
			}

            GC.KeepAlive(this);
        }

        /// Implements the GetString method to return the string corresponding to the resource ID.
        /// Returns in resStr.
        /// The method returns a ResultStatus:kOk on success, kNotFound if the string is missing and kError on failure.
        ///
        /// This method takes a parameter that specifies whether the project name should be inserted in place of the placeholder ('{MODULE}')
        /// found within the returned string.
        public ResultStatus getString(
			[MarshalAs(UnmanagedType.U1)] bool bReplaceModuleName, 
			string resID, 
			ref string resStr)
		{
            // Cleared first, so a failed or absent lookup never leaves the caller's old text in
            // place.
            resStr = string.Empty;

			try
			{
                System.Resources.ResourceManager pResMgr = mResMgr;
				if (null != pResMgr)
				{
					// ResourceManager.GetString returns null for an unknown ID, and it throws when
					// resources cannot be loaded; such exceptions become kError.
					resStr = pResMgr.GetString(resID, mCultInfo);
				}
			}
			catch (System.Exception)
			{
                return ResultStatus.kError;
			}

			// Null and empty strings both count as not found, so an entry deliberately left blank
			// also reports kNotFound.
			if (string.IsNullOrEmpty(resStr))
			{
                GC.KeepAlive(this);
                return ResultStatus.kNotFound;
			}
			if (bReplaceModuleName)
			{
				resStr = RrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(resStr);
			}

            GC.KeepAlive(this);
            return ResultStatus.kOk;
		}

		/// <summary>
		/// On failure this returns readable text naming the ID and base name instead of throwing,
		/// for example "Missing String [Title] from [Jalranix.RrxUi]".
		/// </summary>
		public string getString([MarshalAs(UnmanagedType.U1)] bool bReplaceModuleName, string resID)
		{
			string sResult = "";
			if (ResultStatus.kOk != getString(bReplaceModuleName, resID, ref sResult))
			{
                sResult = ("Missing String [" + resID + "] from [" + mNameSpace + "]");
			}
			 
			// Repeated here so the missing-string text also gets the project name. After a
			// successful lookup String.Replace has already removed every {MODULE}, so this pass
			// normally changes nothing.
			if (bReplaceModuleName)
			{
                string returnValue = RrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(sResult);
                GC.KeepAlive(this);
                return returnValue;
            }

            GC.KeepAlive(this);
            return sResult;
		}

		/// <summary>
		/// Shorthand overloads that always replace the {MODULE} placeholder.
		/// </summary>
		public ResultStatus getString(string resID, ref string resStr)
		{
			return getString(true, resID, ref resStr);
		}

		public string getString(string resID)
		{
			return getString(true, resID);
		}

		/// <summary>
		/// A bitmap resource, looked up in the same culture as the strings; null when it is missing.
		/// </summary>
		public System.Drawing.Bitmap getBitmap(string resID)
		{
			try
			{
				return mResMgr == null ? null : mResMgr.GetObject(resID, mCultInfo) as System.Drawing.Bitmap;
			}
			catch (Exception)
			{
				return null;
			}
		}

        /// <summary>
        /// Only the disposing path releases anything; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                cleanup();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }
	}


}

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Implements a hashtable of Resource Managers in order to access the correct sring database.
    /// In this project ResourceManagers can be retrieved by their namespace or associated enum modules.
    /// </summary>
    public class RrxResourceManagerProvider
    {
        /// <summary>
        /// Two-level cache from culture to an RrxMap of module to RrxResourceManager, so each
        /// module has at most one manager per culture.
        /// </summary>
        protected static RrxMap ResourceManagers = null;

        /// <summary>
        /// Map from module to assembly. The first non-null assembly registered for a module wins
        /// and is never replaced.
        /// </summary>
        protected static RrxMap ResourceAssemblies = null;

        /// <summary>
        /// Map from project to culture; it only ever receives kFirst or kGerman entries.
        /// </summary>
        protected static RrxMap ProjectCultures = null;
        /// <summary>
        /// The current project. It is the default key for overloads without a project argument and
        /// drives {MODULE} replacement.
        /// </summary>
        protected static Projects mProject = Projects.kNone;

        /// <summary>
        /// Captured on the first getStartupResourceManager call and reused afterwards, so later UI
        /// culture changes do not affect startup managers.
        /// </summary>
        protected static Culture mStartupUICulture = Culture.kInvalid;

        public static RrxResourceManager getStartupResourceManager(Modules module)
        {
            System.Reflection.Assembly assembly = getResourceAssembly(module);
            if (mStartupUICulture == Culture.kInvalid)
                mStartupUICulture = RrxLocalisation.getUiCulture();

            return getResourceManager(mProject, module, assembly, mStartupUICulture);
        }

        /// <summary>
        /// Registers the assembly first, so the first caller that supplies one sets it for the
        /// module. It then returns the cached manager for this culture and module, or builds one.
        /// For example, two calls for kRrxBase with kGerman return the same instance, while kFrench
        /// gets its own.
        /// </summary>
        public static RrxResourceManager getResourceManager(
            Projects project,
            Modules module,
            System.Reflection.Assembly assembly,
            Culture culture)
        {
            setResourceAssembly(module, assembly);

            if (ResourceManagers == null)
                ResourceManagers = new RrxMap();

            if (ResourceManagers == null)
                return null;

            RrxResourceManager resMgr = null;
            // An unlisted module gives an empty namespace, so its manager has no ResourceManager
            // and every string lookup reports the string as missing.
            string nameSpace = getNameSpaceForModule(module);

            RrxMap cultureManagers = ResourceManagers.getValue(culture) as RrxMap;
            if (cultureManagers == null)
            {
                cultureManagers = new RrxMap();
                ResourceManagers.add(culture, cultureManagers);
            }

            resMgr = cultureManagers.getValue(module) as RrxResourceManager;
            if (resMgr == null)
            {
                resMgr = new RrxResourceManager(nameSpace, assembly, culture);
                cultureManagers.add(module, resMgr);
            }

            return resMgr;
        }

        public static RrxResourceManager getResourceManager(
            Modules module,
            System.Reflection.Assembly assembly,
            Culture culture)
        {
            return getResourceManager(mProject, module, assembly, culture);
        }

        public static RrxResourceManager getResourceManager(Modules module, System.Reflection.Assembly assembly)
        {
            setResourceAssembly(module, assembly);
            return getResourceManager(mProject, module, assembly, RrxLocalisation.getUiCulture());
        }

        public static RrxResourceManager getResourceManager(Modules module, Culture culture)
        {
            System.Reflection.Assembly assembly = getResourceAssembly(module);
            return getResourceManager(mProject, module, assembly, culture);
        }

        public static RrxResourceManager getResourceManager(Modules module)
        {
            System.Reflection.Assembly assembly = getResourceAssembly(module);
            return getResourceManager(mProject, module, assembly, RrxLocalisation.getUiCulture());
        }

        public static RrxResourceManager getProjectResourceManager(
            Modules module, 
            System.Reflection.Assembly assembly, 
            Culture culture)
        {
            // Only kRrxBase_Project is accepted; any other module shows a message box and returns
            // null.
            if (module != Modules.kRrxBase_Project)
            {
                System.Windows.Forms.MessageBox.Show("RrxResourceManagerProvider::getProjectResourceManager(); invalid project resource module!");
                return null;
            }

            return getResourceManager(mProject, module, assembly, culture);
        }

        public static RrxResourceManager getProjectResourceManager(Modules module)
        {
            System.Reflection.Assembly assembly = getResourceAssembly(module);
            // Project resources follow the project culture, not the UI culture. With no project
            // culture set this is kInvalid, which is read as the invariant culture.
            return getProjectResourceManager(module, assembly, getProjectCulture(mProject));
        }

        public static RrxResourceManager getProjectResourceManager(
            Modules module, 
            System.Reflection.Assembly assembly)
        {
            return getProjectResourceManager(module, assembly, getProjectCulture(mProject));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isProjectResourceManager(Modules module)
        {
            return module == Modules.kRrxBase_Project;
        }

        public static string getNameSpaceForModule(Modules module)
        {
            if (Modules.kRrxBase == module)
                return "Jalranix.RrxUi";
            if (Modules.kRrxBase_Project == module)
                return "Jalranix.RrxPrj";
            if (Modules.kAreaCalculation == module)
                return "Jalranix.RrxUi.ResAreaCalculation";
            if (Modules.kRoomQuantities == module)
                return "Jalranix.RrxUi.ResRoomQuantities";
            if (Modules.kWinderStair == module)
                return "Jalranix.RrxUi.ResWinderStair";
            if (Modules.kBaseUi == module)
                return "Jalranix.RrxBaseUi";
            if (Modules.kRoomBookInternational == module)
                return "Jalranix.RrxUi.ResRoombookInternational";
            if (Modules.kBuildingPartQuantities == module)
                return "Jalranix.RrxUi.ResBuildingPartQuantities";
            if (Modules.kBuildingPartQuantities_Excel == module)
                return "Jalranix.RrxUi.ResBuildingPartQuantities_Excel";
            if (Modules.kRoomBookInternational_Excel == module)
                return "Jalranix.RrxUi.ResRoombookInternational_Excel";

            return string.Empty;
        }

        /// <summary>
        /// Drops the manager cache so that later requests build new managers. Registered assemblies
        /// and the current project are kept, while the project cultures are emptied.
        /// </summary>
        public static void reset()
        {
            if (ResourceManagers != null)
            {
                ((IDisposable)ResourceManagers).Dispose();
                ResourceManagers = null;
            }

            if (ProjectCultures != null)
                ProjectCultures.removeAll();
        }

        public static Culture getProjectCulture()
        {
            return getProjectCulture(mProject);
        }

        public static Culture getProjectCulture(Projects project)
        {
            if (ProjectCultures == null)
                ProjectCultures = new RrxMap();

            if (ProjectCultures == null)
                return Culture.kInvalid;

            object projectCulture = ProjectCultures.getValue(project);
            if (projectCulture == null)
                return Culture.kInvalid;
            else
                return (Culture)projectCulture;
        }

        public static void setProjectCulture(Projects project, Culture culture)
        {
            // Cultures other than kFirst and kGerman are ignored, so the project keeps its
            // previous culture or stays kInvalid. For example, setting kFrench changes nothing.
            if (culture == Culture.kFirst || culture == Culture.kGerman)
            {
                if (ProjectCultures == null)
                    ProjectCultures = new RrxMap();

                if (ProjectCultures != null)
                    ProjectCultures.setValue(project, culture);
            }
        }

        public static void setProjectCulture(Culture culture)
        {
            setProjectCulture(mProject, culture);
        }
        
        public static System.Reflection.Assembly getResourceAssembly(Modules module)
        {
            if (ResourceAssemblies == null)
                ResourceAssemblies = new RrxMap();

            if (ResourceAssemblies == null)
                return null;

            return ResourceAssemblies.getValue(module) as System.Reflection.Assembly;
        }

		public static void setResourceAssembly(Modules module, System.Reflection.Assembly assembly)
		{
            if (ResourceAssemblies == null)
                ResourceAssemblies = new RrxMap();

            // Registration only fills an empty slot; a null assembly, or any assembly for a module
            // that already has one, is ignored.
            if (ResourceAssemblies != null
                && ResourceAssemblies.getValue(module) as System.Reflection.Assembly == null
                && assembly != null)
            {
                ResourceAssemblies.add(module, assembly);
            }
		}

		public static void setCurrentProject(Projects project)
		{
			mProject = project;
		}
		public static Projects getCurrentProject()
		{
			return mProject;
		}

        /// <summary>
        /// Replaces every {MODULE} occurrence, since String.Replace replaces all of them, with the
        /// module name for the current project; other projects get the base name. Names are fetched
        /// with bReplaceModuleName false, which keeps the lookup from calling back into this
        /// method. The lookup passes no assembly, so kRrxBase's assembly must already be
        /// registered.
        /// </summary>
        public static string _replaceFirstPlaceholderWithProjectName(string str)
        {
            Projects project = mProject;
            RrxResourceManager resMgr = getResourceManager(Modules.kRrxBase);
            string result;

            if (project == Projects.kAreaCalculation)
                result = str.Replace("{MODULE}", resMgr.getString(false, "ModuleNameAreaCalculation"));
            else if (project == Projects.kRoomBook)
                result = str.Replace("{MODULE}", resMgr.getString(false, "ModuleNameRoomBookInternational"));
            else if (project == Projects.kBuildingParts)
                result = str.Replace("{MODULE}", resMgr.getString(false, "ModuleNameBuildingPartsQuantities"));
            else
                result = str.Replace("{MODULE}", resMgr.getString(false, "ModuleNameBase"));

            return result;
        }
    }
}
