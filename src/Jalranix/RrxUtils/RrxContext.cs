//============================================================================//
// Additional Namespaces Required for this Document
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using System.Globalization;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUtils
{
    public partial class RrxContext : IDisposable
    {		
		/// <summary>
		/// A null document leaves the context reset and does not make it current.
		/// </summary>
		public RrxContext(Document document)
		{
			// Gathers the Revit objects one piece of add-in code works with: the application,
			// controlled application, UI applications, document, UI document and view. It also
			// holds units, a progress bar and a list of temporary element ids. The static
			// currentContext() returns the latest context that ran initializations. Each
			// constructor clears every field through reset, fills in what its argument supplies
			// and then calls initializations; three constructors skip that call when given a null
			// argument. initializations remembers the previously current context, which Dispose
			// restores only while this one is still current. Contexts should therefore be disposed
			// in the reverse order of their creation, for example with nested using blocks.
			reset();
			if (null != document)
			{
				mDocument = document;
				mApplication = document.Application;
				initializations();
			}
		}

		public RrxContext(ControlledApplication application)
        {
            reset();
            mControlledApplication = application;
			// Unlike the Document constructor, this one becomes current even when application is
			// null.
			initializations();		
        }

        public RrxContext(
            Jalranix.RrxEnums.Projects project, UIApplication application, bool bSetUiCulture)
        {
            // The current project is set before anything else. reset does not undo it, and it
            // stays set after Dispose.
            RrxResourceManagerProvider.setCurrentProject(project);
			reset();
			setApplication (application);
			initializations ();

            // Passing true reads the culture from the configuration file before the thread culture
            // is switched.
            if (bSetUiCulture)
                setUiCulture (true);
        }

        public RrxContext (
            Jalranix.RrxEnums.Projects project, UIControlledApplication application, bool bSetUiCulture)
        {
            RrxResourceManagerProvider.setCurrentProject(project);
			reset();
			setApplication (application);
			initializations ();

			if (bSetUiCulture)
                setUiCulture (true);
        }

		public RrxContext (
            Jalranix.RrxEnums.Projects project, Autodesk.Revit.ApplicationServices.Application application)
        {
            RrxResourceManagerProvider.setCurrentProject(project);
			reset ();
			if (null != application)
            {
				mApplication = application;
				initializations ();
			}
		}

		public RrxContext (
            Jalranix.RrxEnums.Projects project, ExternalCommandData commandData, bool bSetUiCulture)
        {
            mTemporaryElements = new List<ElementId>();

            RrxResourceManagerProvider.setCurrentProject(project);
			reset();
			if (null != commandData)
            {
				setApplication(commandData.Application);
				// Only this constructor sets mView; in every other one it stays null after reset.
				mView = commandData.View;
				initializations ();
                // Passing false skips the configuration file and uses RrxLocalisation's current
                // culture.
                if (bSetUiCulture)
                    setUiCulture (false);
			}
		}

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
			mUiCultureOld = null;
            // The readonly list object is kept and emptied, so callers that hold TemporaryElements
            // see it cleared.
            mTemporaryElements.Clear();
			// The units object is created once and reset in place afterwards, so references
			// returned by units() stay valid across resets.
			if (null == mUnits)
				mUnits = new RrxUnits();
			else
				mUnits.reset();
        }

        public Autodesk.Revit.ApplicationServices.Application application() { return mApplication; }
        public bool isApplicationValid() { return (null != mApplication); }
        public Autodesk.Revit.ApplicationServices.ControlledApplication controlledApplication() { return mControlledApplication; }
        public UIControlledApplication uiControlledApplication() { return mUIControlledApplication; }
        public UIApplication uiApplication() { return mUIApplication; }
        public Document document() { return mDocument; }
        public UIDocument uiDocument() { return mUIDocument; }
        public View view() { return mView; }
        public RrxUnits units() { return mUnits; }
        public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel (string panelName)
        {
            // The UIApplication is preferred over the UIControlledApplication. If neither is set,
            // the result is null.
            if (null != mUIApplication)
                return mUIApplication.CreateRibbonPanel(panelName);
            if (null != mUIControlledApplication)
                return mUIControlledApplication.CreateRibbonPanel(panelName);
            return null;
        }

        public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel (string tabName, string panelName)
        {
            // The tab is created first so that the panel call can find it; an error for an
            // existing tab is swallowed.
            CreateRibbonTab(tabName);

            if (null != mUIApplication)
                return mUIApplication.CreateRibbonPanel(tabName, panelName);
            if (null != mUIControlledApplication)
                return mUIControlledApplication.CreateRibbonPanel(tabName, panelName);
            return null;
        }

        public List<Autodesk.Revit.UI.RibbonPanel> GetRibbonPanels(string tabName)
        {
            // Asking for a tab's panels creates the tab when it does not exist yet.
            CreateRibbonTab (tabName);

            if (null != mUIApplication)
                return mUIApplication.GetRibbonPanels(tabName);
            if (null != mUIControlledApplication)
                return mUIControlledApplication.GetRibbonPanels(tabName);
            return null;
        }

        public List<Autodesk.Revit.UI.RibbonPanel> GetRibbonPanels()
        {
            if (null != mUIApplication)
                return mUIApplication.GetRibbonPanels();
            if (null != mUIControlledApplication)
                return mUIControlledApplication.GetRibbonPanels();
            return null;
        }

		public System.Windows.Forms.ProgressBar CurrentProgressBar { get { return mProgressBar; } set { mProgressBar = value; } }
        public List<ElementId> TemporaryElements { get { return mTemporaryElements; } }

		/// <summary>
		/// This is null until some context has run initializations, and null again once the
		/// outermost context has been disposed.
		/// </summary>
		public static RrxContext currentContext () { return mCurrentContext; }

		/// <summary>
		/// Puts the thread's UI culture back to the one setUiCulture replaced.
		/// </summary>
		public void resetUiCulture()
		{
			// The culture is restored only once. A second call, or a call with no earlier
			// setUiCulture, does nothing.
			if (null != mUiCultureOld)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = mUiCultureOld;
				mUiCultureOld = null;
			}
		}

		#region Private members

		/// <summary>
		/// Makes this context the current one; the context that was current before comes back
		/// when this one is disposed.
		/// </summary>
		void initializations()
		{
			// mCurrentContext is a plain static field, so all threads share one chain of contexts.
			mPreviousContext = mCurrentContext;
			mCurrentContext = this;
		}

		/// <summary>
		/// Switches the thread's UI culture to the add-in's culture for the current project and
		/// keeps the previous one for resetUiCulture. With bInitFromConfigFile the culture is first
		/// read from the configuration file, when the file names one.
		/// </summary>
		void setUiCulture(bool bInitFromConfigFile)
		{
			if (bInitFromConfigFile)
			{
				// The options object is disposed as soon as the culture has been read.
				using (Jalranix.RrxData.RrxApplicationOptions options = new Jalranix.RrxData.RrxApplicationOptions())
				{
					options.initFromXMLfile();
					if (options.UiCulture != Jalranix.RrxEnums.Culture.kInvalid)
						RrxLocalisation.setUiCulture(options.UiCulture);
				}
			}
			// A second call before resetUiCulture would save the culture that was already
			// switched, losing the original one.
			mUiCultureOld = System.Threading.Thread.CurrentThread.CurrentUICulture;
			// The culture enum is turned into a culture name with getTextFromCulture before a
			// CultureInfo is built from it.
			System.Threading.Thread.CurrentThread.CurrentUICulture =
				new CultureInfo(RrxLocalisation.getTextFromCulture(RrxLocalisation.getUiCulture()));
		}

		/// <summary>
		/// The host refuses a tab name that already exists; that tab is then used as it is.
		/// </summary>
		void CreateRibbonTab(string tabName)
		{
			try
			{
				if (null != mUIApplication)
					mUIApplication.CreateRibbonTab(tabName);
				else if (null != mUIControlledApplication)
					mUIControlledApplication.CreateRibbonTab(tabName);
			}
			catch (Autodesk.Revit.Exceptions.ArgumentException)
			{
			}
		}

		void setApplication (Autodesk.Revit.ApplicationServices.Application application)
        {
			if (null != application)
				mApplication = application;
		}
		void setApplication (Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
			if (null != application)
				mControlledApplication = application;			
		}
		void setApplication (UIApplication application)
        {
			if (null != application)
            {
				// With no active UI document, mUIDocument and mDocument both stay null.
				mUIDocument = application.ActiveUIDocument;
				mUIApplication = application;
				mDocument = (null != mUIDocument) ? mUIDocument.Document : null;
				Autodesk.Revit.ApplicationServices.Application app = application.Application;
				// If the UIApplication has no Application, mApplication keeps its earlier value,
				// which is null right after reset.
				if (null != app)
					mApplication = app;
			}
		}
		void setApplication (UIControlledApplication application)
        {
			if (null != application)
            {
				mUIControlledApplication = application;
				ControlledApplication app = application.ControlledApplication;
				if (null != app)
					mControlledApplication = app;
			}
		}
		
		/// <summary>
		/// mCurrentContext is the head of the chain of contexts, and mPreviousContext links each
		/// context to the one that was current before it.
		/// </summary>
		static RrxContext mCurrentContext = null;
		RrxContext mPreviousContext;
        Autodesk.Revit.ApplicationServices.Application mApplication;
		Autodesk.Revit.ApplicationServices.ControlledApplication mControlledApplication;
		UIControlledApplication mUIControlledApplication;
		UIApplication mUIApplication;
		Document mDocument;
        readonly List<ElementId> mTemporaryElements = new List<ElementId>();
        UIDocument mUIDocument;
		View mView;
		RrxUnits mUnits;
		System.Windows.Forms.ProgressBar mProgressBar;
		System.Globalization.CultureInfo mUiCultureOld;
		#endregion Private members
        #region IDisposable Members

        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                this.resetUiCulture();
                // Out-of-order disposal leaves the current context alone. For example, create A
                // and then B, and dispose A first: B stays current. Disposing B then makes A
                // current again, even though A is already disposed.
                if (mCurrentContext == this)
                    mCurrentContext = mPreviousContext;
            }
            else
            {
                // The false branch frees nothing and only suppresses finalization.
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
