/*
 * Keeps one shared list of external applications and sends each command's lifecycle events to all
 * of them. A command runs commandStarted, then commandEnding, then commandEnded. commandStarted
 * registers every application's objects on the very first command, turns event notifications off
 * and resets the views manager. commandEnding tells each internationalization manager about the
 * ending. commandEnded notifies the applications, resets the shared cache, parameter, view and
 * body managers, and turns notifications back on. changeUILanguage switches the UI culture, clears
 * the cached common strings, notifies every application and saves the new language to the
 * configuration XML.
 */
#pragma warning disable 1591

using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxParameters;
using Jalranix.DrxUtils;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;

namespace Jalranix.DrxApplication {
  public class DrxApplicationManager : System.IDisposable {
    /// <summary>
    /// Shared instance, created on the first instance() call and returned by every later call.
    /// </summary>
    static DrxApplicationManager mpManager = null;
    /// <summary>
    /// Set only by checkRegisterObjects and never cleared, so the object registration runs once for
    /// the life of the manager.
    /// </summary>
    bool mbFirstJALRANIXCommandStarted;
    /// <summary>
    /// Applications are notified in the order they were registered, and the register check keeps
    /// each one in the list only once.
    /// </summary>
    readonly List<DrxExternalApplication> mApplications = new List<DrxExternalApplication>();

    public DrxApplicationManager() {
      mbFirstJALRANIXCommandStarted = false;
    }
    public static DrxApplicationManager instance() {
      if (null == mpManager) {
        mpManager = new DrxApplicationManager();
      }
      return mpManager;
    }

    /// <summary>
    /// Registering an application that is already in the list changes nothing and still returns
    /// kOk. Only a null argument returns kInvalidInput.
    /// </summary>
    public ResultStatus registerApplication(DrxExternalApplication application) {
      if (null == application) {
        return ResultStatus.kInvalidInput;
      }
      if (!mApplications.Contains(application)) {
        mApplications.Add(application);
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Unregistering an application that is not in the list also returns kOk.
    /// </summary>
    public ResultStatus unregisterApplication(DrxExternalApplication application) {
      if (null == application) {
        return ResultStatus.kInvalidInput;
      }
      if (mApplications.Contains(application)) {
        mApplications.Remove(application);
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The argument is only checked for null. Every registered application is notified, not just
    /// the one passed in.
    /// </summary>
    public ResultStatus commandStarted(DrxExternalApplication application) {
      if (null == application) {
        return ResultStatus.kInvalidInput;
      }

      // Runs before the loop below, so on the first command each application's registerObjects
      // comes before its commandStarted.
      checkRegisterObjects ();
      // Notifications stay suppressed until commandEnded sets this back to false.
      DrxApplicationEvents.instance().SuppressNotification = true;

      foreach (DrxExternalApplication application1 in mApplications) {
        // Init Internationalization manager
        if (null != application1) {
          // For each application, its internationalization manager is notified before the
          // application itself.
          DrxInternationalizationManager pIntMan = application1.getInternationalizationManager();
          if (null != pIntMan) {
            pIntMan.onCommandStarted();
          }
          application1.commandStarted();
        }
      }

      // Views are reset at the start of a command and again in commandEnded.
      DrxViewsManager.instance().reset();

      return ResultStatus.kOk;
    }
    public ResultStatus commandEnded (DrxExternalApplication application) {
      if (null == application) {
        return ResultStatus.kInvalidInput;
      }

      // Applications are notified first and the shared managers are reset afterwards, so the
      // applications can still use the cached state during commandEnded.
      foreach (DrxExternalApplication application1 in mApplications) {
        if (null != application1) {
          application1.commandEnded();
        }
      }

      DrxCacheManager.instance().reset();
      // The parameters manager is reset with true. What that flag selects is decided inside the
      // parameters manager.
      DrxParametersManager.instance().reset(true);
      DrxViewsManager.instance().reset();

      DrxBodyManager.instance().reset();
      // Undoes the suppression set in commandStarted and commandEnding.
      DrxApplicationEvents.instance().SuppressNotification = false;

      return ResultStatus.kOk;
    }
    /// <summary>
    /// Only the internationalization managers are notified, and each one receives
    /// bSetPersistencyData. Notifications are suppressed again here, in case commandStarted was not
    /// called.
    /// </summary>
    public ResultStatus commandEnding (DrxExternalApplication application, [MarshalAs(UnmanagedType.U1)] bool bSetPersistencyData) {
      if (null == application) {
        return ResultStatus.kInvalidInput;
      }

      DrxApplicationEvents.instance().SuppressNotification = true;

      foreach (DrxExternalApplication application1 in mApplications) {
        if (null != application1) {
          DrxInternationalizationManager pIntMan = application1.getInternationalizationManager();
          if (null != pIntMan) {
            pIntMan.onCommandEnding(bSetPersistencyData);
          }
        }
      }

      return ResultStatus.kOk;
    }
    public ResultStatus checkRegisterObjects () {
      // Registering objects is done once, when the first command of any addin starts.
      if (!mbFirstJALRANIXCommandStarted)		// only first addin to execute any command
      {
        mbFirstJALRANIXCommandStarted = true;

        foreach (DrxExternalApplication application1 in mApplications) {
          if (null != application1) {
            application1.registerObjects();
          }
        }
        // The UI factory instance is created once, after all applications have registered their
        // objects.
        DrxUiFactory.instanceUi();
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Nothing changes if the dialog returns kInvalid or the culture already in use. The method
    /// returns kOk in every case, including a failed save.
    /// </summary>
    public ResultStatus changeUILanguage (string helpFileName, string helpPage) {

      DrxXMLParser pParser = null;
      Culture culture = Jalranix.DrxUi.DrxPrompt.showChangeUiCultureDialog(helpFileName, helpPage);
      if (culture != Culture.kInvalid && culture != DrxLocalisation.getUiCulture()) {
        DrxLocalisation.setUiCulture(culture);
        // Clearing the cached common strings makes getString load them again in the new culture.
        Jalranix.DrxUi.DrxUiCmnStringResources.instance().setUiCulture(culture);
        
        // Notify applications of UI language change
        foreach (DrxExternalApplication application1 in mApplications) {
          if (null != application1) {
            application1.UILanguageChanged();
          }
        }

        // Write UILanguage to configuration xml.
        using (DrxXMLParser pParser2 = new DrxXMLParser()) {
          pParser = pParser2;
          string pPath = Jalranix.DrxData.DrxApplicationOptions.getXMLConfigurationFile();
          // A null or empty configuration path skips the save, but the culture has already been
          // switched in memory.
          if (null != pPath && pPath.Length > 0) {
            try {
              // Make file writable.
              FileInfo pInfo = new FileInfo(pPath);
              // The read-only attribute is removed first so the writer can overwrite the file.
              pInfo.IsReadOnly = false;
              pParser.WriterInit(pPath);
              pParser.setAttributeValue("/Configuration", "UILanguage", DrxLocalisation.getTextForConfigFromCulture(culture));
              // We only need to save the document!
              ResultStatus eStatus = pParser.WriterSave ();
            }
            catch (System.Exception) {
              // Any exception thrown while writing shows an error task dialog, parented to the
              // current dialog, with the file path in the content text. If no resource manager is
              // available, the error passes silently.
              DrxResourceManager pResMan = DrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
              if (null != pResMan) {
                string title = pResMan.getString("Task_Dialog_Error_XML");
                string mainInstruction = string.Format(pResMan.getString("Task_Dialog_Error_XML"), pResMan.getString("ModuleNameBase"));
                string contentText = pPath + " " + pResMan.getString("Task_Dialog_Error_XML_Desc");
                Jalranix.DrxUi.DrxUiManager.instance().showTaskDialog_Error(
                  Jalranix.DrxUi.DrxUiManager.instance().getCurrentDialog(), title, mainInstruction, contentText);
              }
            }
          }
        }
      }

      return ResultStatus.kOk;
    }
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDestructor) {
      if (bDestructor) {
        // Releasing managed resources
        mApplications.Clear();
      }
    }
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    public List<DrxExternalApplication> Applications {
      get {
        return mApplications;
      }
    }
    /// <summary>
    /// Returns the first registered application whose module() equals eModule, or null if none
    /// matches. Under IndexerName, other .NET languages see this indexer as "Application".
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Application")]
    public DrxExternalApplication this[Modules eModule] {
      get {
        foreach (DrxExternalApplication application in mApplications) {
          if (null != application && application.module() == eModule) {
            return application;
          }
        }
        return null;
      }
    }
    /// <summary>
    /// True once the first command has run checkRegisterObjects.
    /// </summary>
    public bool FirstJALRANIXCommandStarted {
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return mbFirstJALRANIXCommandStarted;
      }
    }
  }
}
#pragma warning restore 1591
// eof
