using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxUtils
{
    /// <summary>
    /// A class holds all the information needed throughout the application.
    /// 
    /// <para>
    /// The context object defined by @ref External_Application's when the external command is invoked. 
    /// When the command is invoked Revit sends the References to External_Application's Application, 
    /// UI_Application, Document, UI_Document and View that can be used within the external command.
    /// </para>
    /// </summary>
    public partial class BrxContext : IDisposable
    {
        private Autodesk.Revit.ApplicationServices.Application mApplication; ///< The Application reference
        private ControlledApplication mControlledApplication; ///< The External Command application reference
        private UIControlledApplication mUIControlledApplication; ///< The External Application application user interface reference
        private UIApplication mUIApplication; ///< The External Command application user interface reference
        private Document mDocument; ///< The Document reference
        private UIDocument mUIDocument; ///< The Document user interface reference
        private Autodesk.Revit.DB.View mView; ///< Current view

        private BrxUnits mUnits; ///< BrxUnits
        private ProgressBar mProgressBar;   ///< StatusBar progress control

        /// The temporary elements used to be freed at specific time during the application runtime.
        private readonly List<ElementId> mTemporaryElements;

        private CultureInfo mUiCultureOld;

        /// <summary>
        /// Contexts are pushed when constructed and currentContext returns the latest; nothing
        /// shown pops them, so the stack keeps every pushed context alive.
        /// </summary>
        private static readonly Stack<BrxContext> mContextStack = new Stack<BrxContext>();

        /// <summary>
        /// Construct a BrxContext by a document.
        /// </summary>
        /// <param name="document">the document</param>
        public BrxContext(Document document)
        {
            mTemporaryElements = new List<ElementId>();
            // reset must come after the list is created because it clears mTemporaryElements, and
            // it creates mUnits on first use.
            reset();
            if (document != null)
            {
                mDocument = document;
                mApplication = document.Application;
                // Only a context built from a non-null document becomes current; a null document
                // leaves an unregistered context.
                mContextStack.Push(this);
            }
        }

        /// <summary>
        /// Construct a BrxContext by a controlled application.
        /// </summary>
        /// <param name="application">The controlled application.</param>
        public BrxContext(ControlledApplication application)
        {
            mTemporaryElements = new List<ElementId>();
            reset();
            mControlledApplication = application;
            // Pushed even when the application is null, unlike the document constructor.
            mContextStack.Push(this);
        }

        /// <summary>
        /// Construct a BrxContext by a ui application.
        /// </summary>
        /// <param name="application">The ui application.</param>
        public BrxContext(UIApplication application)
        {
            mTemporaryElements = new List<ElementId>();
            reset();
            setApplication(application);
            mContextStack.Push(this);
        }

        /// <summary>
        /// Construct a BrxContext by an external application with language setting.
        /// </summary>
        /// <param name="project">The project name.</param>
        /// <param name="application">The ui controlled application.</param>
        /// <param name="bSetUiCulture">Whether to switch to English as the user interface language.</param>
        public BrxContext(Projects project, UIControlledApplication application, bool bSetUiCulture)
        {
            mTemporaryElements = new List<ElementId>();
            // The project is set before reset so resources for that project are in place when
            // units and culture are set up.
            BrxResourceManagerProvider.setCurrentProject(project);
            reset();
            setApplication(application);
            mContextStack.Push(this);
            // Culture is switched after the push; with true the UI language is first read from the
            // config file.
            if (bSetUiCulture)
                setUiCulture(true);
        }

        /// <summary>
        /// Construct a BrxContext by an external application.
        /// </summary>
        /// <param name="project">The project name.</param>
        /// <param name="application">The application.</param>
        public BrxContext(Projects project, Autodesk.Revit.ApplicationServices.Application application)
        {
            mTemporaryElements = new List<ElementId>();
            BrxResourceManagerProvider.setCurrentProject(project);
            reset();
            if (application != null)
            {
                mApplication = application;
                mContextStack.Push(this);
            }
        }

        /// <summary>
        /// Construct a BrxContext by an external command with language setting.
        /// </summary>
        /// <param name="project">The project name.</param>
        /// <param name="commandData">Access to the in-memory Revit model database that is
        /// the current active document in the Autodesk Revit session as well as 
        /// access to the user interface.</param>
        /// <param name="bSetUiCulture">Whether to switch to English as the user interface language.</param>
        public BrxContext(Projects project, ExternalCommandData commandData, bool bSetUiCulture)
        {
            mTemporaryElements = new List<ElementId>();
            BrxResourceManagerProvider.setCurrentProject(project);
            reset();
            if (commandData != null)
            {
                setApplication(commandData.Application);
                mView = commandData.View;
                mContextStack.Push(this);
                // For commands the config file is not read; the language already chosen is applied
                // to this thread.
                if (bSetUiCulture)
                    setUiCulture(false);
            }
        }

        /// <summary>
        /// Reset all members of the context and clear the temporary elements.
        /// </summary>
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
            mTemporaryElements.Clear();
            // Units are kept and reset rather than replaced, so existing references to them stay
            // valid.
            if (mUnits == null)
                mUnits = new BrxUnits();
            else
                mUnits.reset();
        }

        /// <summary>
        /// Return a reference of the application.
        /// </summary>
        /// <returns>a reference of the application.</returns>
        public Autodesk.Revit.ApplicationServices.Application application()
        {
            return mApplication;
        }

        /// <summary>
        /// To check if the application reference is valid.
        /// </summary>
        /// <returns>Is the application reference valid.</returns>
        public bool isApplicationValid()
        {
            return mApplication != null;
        }

        /// <summary>
        /// Return a reference of the controlled application.
        /// </summary>
        /// <returns>a reference of the controlled application.</returns>
        public ControlledApplication controlledApplication()
        {
            return mControlledApplication;
        }

        /// <summary>
        /// Return a reference of the ui controlled application.
        /// </summary>
        /// <returns>a reference of the ui controlled application.</returns>
        public UIControlledApplication uiControlledApplication()
        {
            return mUIControlledApplication;
        }

        /// <summary>
        /// Return a reference of the ui application.
        /// </summary>
        /// <returns>a reference of the ui application.</returns>
        public UIApplication uiApplication()
        {
            return mUIApplication;
        }

        /// <summary>
        /// Return a reference of the document.
        /// </summary>
        /// <returns>a reference of the document.</returns>
        public Document document()
        {
            return mDocument;
        }

        /// <summary>
        /// Return a reference of the ui document.
        /// </summary>
        /// <returns>a reference of the ui document.</returns>
        public UIDocument uiDocument()
        {
            return mUIDocument;
        }

        /// <summary>
        /// Return a reference of the view.
        /// </summary>
        /// <returns>a reference of the view.</returns>
        public Autodesk.Revit.DB.View view()
        {
            return mView;
        }

        /// <summary>
        /// Return a pointer of the BrxUnits.
        /// </summary>
        /// <returns>a pointer of the BrxUnits.</returns>
        public BrxUnits units()
        {
            return mUnits;
        }
        public FormatOptions getDocumentUnitsFormatOptions(UnitType unit_type)
        {
            // Needs a document; a context with no document throws here.
            return this.document().GetUnits().GetFormatOptions(unit_type);
        }
        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (mUIApplication != null)
                return mUIApplication.CreateRibbonPanel(panelName);
            else if (mUIControlledApplication != null)
                return mUIControlledApplication.CreateRibbonPanel(panelName);
            return null;
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            // The tab is created before panels are made or listed in it; the UI application takes
            // priority over the UI controlled application, and null means neither is set.
            CreateRibbonTab(tabName);
            if (mUIApplication != null)
                return mUIApplication.CreateRibbonPanel(tabName, panelName);
            else if (mUIControlledApplication != null)
                return mUIControlledApplication.CreateRibbonPanel(tabName, panelName);
            return null;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            CreateRibbonTab(tabName);
            if (mUIApplication != null)
                return mUIApplication.GetRibbonPanels(tabName);
            else if (mUIControlledApplication != null)
                return mUIControlledApplication.GetRibbonPanels(tabName);
            return null;
        }

        public List<RibbonPanel> GetRibbonPanels()
        {
            if (mUIApplication != null)
                return mUIApplication.GetRibbonPanels();
            else if (mUIControlledApplication != null)
                return mUIControlledApplication.GetRibbonPanels();
            return null;
        }

        /// <summary>
        /// Get and set the ProgressBar for the recent context.
        /// </summary>
        public ProgressBar CurrentProgressBar
        {
            get { return mProgressBar; }
            set { mProgressBar = value; }
        }

        /// <summary>
        /// Get a reference of the temporary elements collection.
        /// </summary>
        public List<ElementId> TemporaryElements
        {
            get { return mTemporaryElements; }
        }

        /// <summary>
        /// Return the most recently created context.
        /// </summary>
        /// <returns>the current context, or null if none is available.</returns>
        public static BrxContext currentContext()
        {
            if (mContextStack.Count > 0)
                return mContextStack.Peek();

            // Logs and returns null when no context has been pushed, so callers must check the
            // result.
            BrxUtil.dbgMessage("BrxContext::currentContext NO CONTEXT AVAILABLE!!!");
            return null;
        }

        /// <summary>
        /// Initialize BrxContext members accroding to the application.
        /// </summary>
        /// <param name="application"> the application.</param>
        private void setApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            if (application != null)
                mApplication = application;
        }

        /// <summary>
        /// Initialize BrxContext members accroding to the controlled application.
        /// </summary>
        /// <param name="application"> the application.</param>
        private void setApplication(ControlledApplication application)
        {
            if (application != null)
                mControlledApplication = application;
        }

        /// <summary>
        /// Initialize BrxContext members accroding to the UI application.
        /// </summary>
        /// <param name="application"> the UI application.</param>
        private void setApplication(UIApplication application)
        {
            if (application != null)
            {
                mUIDocument = application.ActiveUIDocument;
                mUIApplication = application;
                // Reads the active document through ActiveUIDocument; it stays null if no document
                // is open.
                mDocument = mUIDocument != null ? mUIDocument.Document : null;
                Autodesk.Revit.ApplicationServices.Application app = application.Application;
                if (app != null)
                    mApplication = app;
            }
        }

        /// <summary>
        /// Initialize BrxContext members accroding to the UI controlled application.
        /// </summary>
        /// <param name="application"> the UI controlled application.</param>
        private void setApplication(UIControlledApplication application)
        {
            if (application != null)
            {
                mUIControlledApplication = application;
                ControlledApplication app = application.ControlledApplication;
                if (app != null)
                    mControlledApplication = app;
            }
        }

        /// <summary>
        /// Init data member: mUiCultureOld and switch UI culture.
        /// </summary>
        /// <param name="bInitFromConfigFile">the bInitFromConfigFile flag.</param>
        private void setUiCulture(bool bInitFromConfigFile)
        {
            if (bInitFromConfigFile)
            {
                // The config file sets the language only once per process; later calls just log
                // and reuse the language already chosen.
                if (!Module1.uiCultureReadFromConfigFile)
                {
                    Module1.uiCultureReadFromConfigFile = true;
                    using (BrxApplicationOptions data = new BrxApplicationOptions())
                    {
                        data.ModuleUID = 0;
                        data.initFromXMLfile();
                        BrxLocalisation.setUiCulture(data.UiCulture);
                    }
                }
                else
                    BrxUtil.dbgMessage("application UI Language can be read and set from config file only once!!!");
            }
            // The previous UI culture is saved before switching so it can be restored.
            mUiCultureOld = Thread.CurrentThread.CurrentUICulture;
            // The thread's UI culture is switched to the culture whose name comes from the current
            // localisation setting.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(BrxLocalisation.getTextFromCulture(BrxLocalisation.getUiCulture()));
        }

        #region IDisposable Members

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        /// <param name="disposing">Whether called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
