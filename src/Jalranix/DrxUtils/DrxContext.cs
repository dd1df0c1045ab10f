/*
 * Holds the Revit application, controlled application, UI, document and view objects for one piece
 * of add-in work. It also keeps a static chain of contexts, so currentContext() returns the most
 * recently initialised live one. Each constructor clears every field with reset, fills what its
 * argument supplies, then calls initializations to become current; the Document, Application and
 * ExternalCommandData constructors skip that step when given null. The project-taking constructors
 * select the resource project first, and two of them can switch the thread's UI culture. Disposing
 * restores that culture and hands currentContext back to the context that was current before.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;

using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxUtils
{
	public partial class DrxContext : IDisposable
	{
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxContext(Document document)
		{
			// reset runs first so every reference starts null and a DrxUnits object exists before
			// the document is stored.
			reset();
			// With a null document the context never becomes current, and disposing it leaves
			// currentContext untouched.
			if(document != null)
			{
				// Only the document and its Application are filled; the UI objects and the view
				// stay null.
				mDocument = document;
				mApplication = document.Application;
				initializations();
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private readonly List<ElementId> mTemporaryElements = new List<ElementId>();

		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxContext(ControlledApplication application)
		{
			reset();
			mControlledApplication = application;
			// There is no null check here, so initializations always runs and even a null
			// application makes this context current.
			initializations();
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxContext(
			Jalranix.DrxEnums.Projects project,
			UIControlledApplication application,
			bool bSetUiCulture)
		{
			// The resource project is selected before anything else; disposing the context does
			// not switch it back.
			Jalranix.DrxDataManagers.DrxResourceManagerProvider.setCurrentProject(project);
			reset();
			// Only the UI controlled and controlled application are filled; mApplication stays
			// null, so isApplicationValid returns false for this context.
			setApplication(application);
			initializations();
			// The culture is switched after initializations, reading the config file (true), so
			// that destroy can later restore the previous culture.
			if(bSetUiCulture)
			{
				setUiCulture(true);
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxContext(
			Jalranix.DrxEnums.Projects	project,
			Autodesk.Revit.ApplicationServices.Application application)
		{

			Jalranix.DrxDataManagers.DrxResourceManagerProvider.setCurrentProject(project);
			reset();
			// A null application leaves the context not current.
			if(application != null)
			{
				mApplication = application;
				initializations();
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxContext(
			Jalranix.DrxEnums.Projects	project,
			ExternalCommandData		commandData,
			bool					bSetUiCulture)
		{
			Jalranix.DrxDataManagers.DrxResourceManagerProvider.setCurrentProject(project);
			reset();
			if(commandData != null)
			{
				// Fills the UI application, active UI document, its document and the Application
				// from the command's UIApplication.
				setApplication(commandData.Application);
				mView = commandData.View;
				initializations();
				if(bSetUiCulture)
				{
					// With false, the culture comes from the value DrxLocalisation already holds,
					// not from the config file.
					setUiCulture(false);
				}
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public void reset()
		{
			mApplication = null;
			mControlledApplication = null;
			mUIControlledApplication = null;
			mUIApplication = null;

			mDocument = null;
			mUIDocument = null;
			mView = null;
			mProgressBar = null;
			// Dropping the saved culture means a later Dispose no longer restores it.
			mUiCultureOld = null;
			// The list is cleared in place, so any reference obtained from TemporaryElements sees
			// it empty.
			mTemporaryElements.Clear();  
			// An existing DrxUnits object is reset rather than replaced, so a reference taken from
			// units() still refers to this context's units.
			DrxUnits units = mUnits;
			if(units == null)
			{
				mUnits = new DrxUnits();
			}
			else
			{
				units.reset();
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.ApplicationServices.Application application()
		{
			return mApplication;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public bool isApplicationValid()
		{
			int retVal;
			if(mApplication != null) retVal = 1; else retVal = 0;
			return (retVal != 0);
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.ApplicationServices.ControlledApplication controlledApplication()
		{
			return mControlledApplication;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.UI.UIControlledApplication uiControlledApplication()
		{
			return mUIControlledApplication;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.UI.UIApplication uiApplication()
		{
			return mUIApplication;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.DB.Document document()
		{
			return mDocument;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.UI.UIDocument uiDocument()
		{
			return mUIDocument;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public Autodesk.Revit.DB.View view()
		{
			return mView;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public DrxUnits units()
		{
			return mUnits;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		/// <summary>
		/// Creates a new ribbon tab with one ribbon panel.
		/// </summary>
		/// <param name="tabName">The Ribbon Tab name.</param>
		/// <param name="panelName">The custom ribbon panel name.
		/// It must be unique within the custom ribbon tab.</param>
		/// <returns>A new instance of the RibbonPanel class.</returns>
		public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel(
			string tabName,
			string panelName)
		{
			// Makes sure the tab exists first; an existing tab is reused.
			CreateRibbonTab(tabName);
			Autodesk.Revit.UI.UIApplication uiapp = mUIApplication;
			// UIApplication is preferred over UIControlledApplication; with neither set the result
			// is null.
			if(uiapp != null)
			{
				return uiapp.CreateRibbonPanel(tabName, panelName);
			}
			Autodesk.Revit.UI.UIControlledApplication uica = mUIControlledApplication;
			if(uica != null)
			{
				return uica.CreateRibbonPanel(tabName, panelName);
			}
			return null;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		/// <summary>
		/// Creates a new ribbon panel.
		/// </summary>
		/// <param name="panelName">The custom ribbon panel name.</param>
		/// <returns>A new instance of the RibbonPanel class.</returns>
		public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel(
			string panelName)
		{
			Autodesk.Revit.UI.UIApplication uiapp = mUIApplication;
			if(uiapp != null)
			{
				return uiapp.CreateRibbonPanel(panelName);
			}
			Autodesk.Revit.UI.UIControlledApplication uica = mUIControlledApplication;
			if(uica != null)
			{
				return uica.CreateRibbonPanel(panelName);
			}
			return null;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public List<RibbonPanel> GetRibbonPanels(
			string tabName)
		{
			// Asking for a tab's panels creates the tab when it does not exist, so this call can
			// add an empty tab to the ribbon.
			CreateRibbonTab(tabName);
			Autodesk.Revit.UI.UIApplication uiapp = mUIApplication;
			if(uiapp != null)
			{
				return uiapp.GetRibbonPanels(tabName);
			}
			Autodesk.Revit.UI.UIControlledApplication uica = mUIControlledApplication;
			if(uica != null)
			{
				return uica.GetRibbonPanels(tabName);
			}
			return null;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public List<RibbonPanel> GetRibbonPanels()
		{
			// Without a tab name no tab is created; the same preference order applies.
			Autodesk.Revit.UI.UIApplication uiapp = mUIApplication;
			if(uiapp != null)
			{
				return uiapp.GetRibbonPanels();
			}
			Autodesk.Revit.UI.UIControlledApplication uica = mUIControlledApplication;
			if(uica != null)
			{
				return uica.GetRibbonPanels();
			}
			return null;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public ProgressBar CurrentProgressBar
		{
			get
			{
				return mProgressBar;
			}
			set
			{
				mProgressBar = value;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public List<ElementId> TemporaryElements
		{
			// Returns the live list, not a copy; callers add ids to it directly and reset clears
			// it.
			get
			{
				return mTemporaryElements;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public static DrxContext currentContext()
		{
			// Null until some context has run initializations, and null again once the chain
			// unwinds past the first one.
			return mCurrentContext;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void setApplication(Autodesk.Revit.ApplicationServices.Application application)
		{
			if(application != null)
			{
				mApplication = application;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void setApplication(Autodesk.Revit.ApplicationServices.ControlledApplication application)
		{
			if(application != null)
			{
				mControlledApplication = application;
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void setApplication(Autodesk.Revit.UI.UIApplication application)
		{
			if(application != null)
			{
				// ActiveUIDocument is read before the document; with no open document it is null
				// and the document stays null.
				mUIDocument = application.ActiveUIDocument;
				mUIApplication = application;
				mDocument = (mUIDocument != null) ? mUIDocument.Document : null;
				// mApplication is only overwritten when the UIApplication yields one; otherwise it
				// keeps its value.
				Autodesk.Revit.ApplicationServices.Application appHelper = application.Application;
				if(appHelper != null)
				{
					mApplication = appHelper;
				}
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void setApplication(Autodesk.Revit.UI.UIControlledApplication application)
		{
			if(application != null)
			{
				mUIControlledApplication = application;
				// The controlled application is taken from the UI one; a null result leaves the
				// field as it was.
				Autodesk.Revit.ApplicationServices.ControlledApplication appHelper = application.ControlledApplication;
				if(appHelper != null)
				{
					mControlledApplication = appHelper;
				}
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		private void setUiCulture(bool bInitFromConfigFile)
		{
			DrxApplicationOptions options  = null;
			if(bInitFromConfigFile)
			{
				// Module1.uiLanguageRead is a process-wide flag, so the config file is read at most once;
				// later calls only log and fall through to reuse the stored culture.
				if(!Module1.uiLanguageRead)
				{
					Module1.uiLanguageRead = true;

					using(options = new DrxApplicationOptions())
					{
						options.ModuleUID = 0;	// module, calling this method
						// Reads the options from their XML file and passes the culture to
						// DrxLocalisation before the options object is disposed.
						options.initFromXMLfile();
						Jalranix.DrxDataManagers.DrxLocalisation.setUiCulture(options.UiCulture);
					}
				}
				else
				{
					DrxUtil.dbgMessage(@"application UI Language can be read and set from config file only once!!!");
				}
			}
			// The culture saved here is what destroy puts back; it is read after any config load,
			// so a nested context saves the culture its predecessor set.
			mUiCultureOld = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// CultureInfo needs a culture name; getTextFromCulture turns DrxLocalisation's stored
			// value into one, and an unknown name makes this throw CultureNotFoundException.
			System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(
				Jalranix.DrxDataManagers.DrxLocalisation.getTextFromCulture(Jalranix.DrxDataManagers.DrxLocalisation.getUiCulture()));
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		// Autodesk Revit

		Autodesk.Revit.ApplicationServices.Application mApplication;
		Autodesk.Revit.ApplicationServices.ControlledApplication mControlledApplication;
		Autodesk.Revit.UI.UIControlledApplication mUIControlledApplication;
		Autodesk.Revit.UI.UIApplication mUIApplication;
		Autodesk.Revit.DB.Document mDocument;
		Autodesk.Revit.UI.UIDocument mUIDocument;
		Autodesk.Revit.DB.View mView;
		/// <summary>
		/// Created by the first reset and afterwards only reset, never replaced.
		/// </summary>
		DrxUnits mUnits;
		/// <summary>
		/// Set only through CurrentProgressBar; the context neither creates nor updates the bar.
		/// </summary>
		ProgressBar mProgressBar;
		/// <summary>
		/// Non-null only between setUiCulture and destroy or reset.
		/// </summary>
		CultureInfo mUiCultureOld;
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		static DrxContext mCurrentContext = null;
		/// <summary>
		/// Context that was current when this one was initialised; destroy makes it current again.
		/// </summary>
		DrxContext mPreviousContext;
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		/// <summary>
		/// Makes this context the current one; the context that was current before comes back
		/// when this one is disposed.
		/// </summary>
		void initializations()
		{
			// The previous context must be saved before this one replaces it, or the chain back to
			// it is lost.
			mPreviousContext = mCurrentContext;
			mCurrentContext = this;
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		/// <summary>
		/// The host refuses a tab name that already exists; that tab is then used as it is.
		/// </summary>
		void CreateRibbonTab(string tabName)
		{
			// Only the host's ArgumentException is swallowed; any other exception reaches the
			// caller.
			try
			{
				if(null != mUIApplication)
					mUIApplication.CreateRibbonTab(tabName);
				else if(null != mUIControlledApplication)
					mUIControlledApplication.CreateRibbonTab(tabName);
			}
			catch(Autodesk.Revit.Exceptions.ArgumentException)
			{
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		/// <summary>
		/// Gives the thread back the UI culture it had before setUiCulture and makes the previous
		/// context current again.
		/// </summary>
		void destroy()
		{
			if(mUiCultureOld != null)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = mUiCultureOld;
				mUiCultureOld = null;
			}
			// If another context was made current after this one and is still live, nothing
			// changes here. Nested contexts must be disposed in reverse order of creation so each
			// one restores its predecessor.
			if(mCurrentContext == this)
				mCurrentContext = mPreviousContext;
		}
		protected virtual void Dispose(bool disposing)
		{
			// Only the disposing path does work; with false, neither the culture nor the current
			// context is restored.
			if(disposing)
			{
				destroy();
			}
		}
		//////////////////////////////////////////////////////
		//////////////////////////////////////////////////////
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
