/*
 * Tracks per-module build numbers as an event handler and builds the build-number text shown for a
 * module. The constructor fixes a module's current build number and the 2018 extensions version.
 * onEvent re-applies build numbers for all modules when a document is opened or changed. The
 * static getBuildNumberToStringForAllModules picks a localized caption for the main module, then
 * lets temporary instances loaded from the active document's project information fill in the
 * caption and details.
 */
using System;
using System.Collections.Generic;
using Jalranix.RrxEnums;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Jalranix.RrxApplication;
using Jalranix.RrxParameters;
using Jalranix.RrxData;

namespace Jalranix.RrxData
{
    [GuidAttribute("0A8ADCD0-5981-4faf-B235-EE2BBEF0108C")]
	public partial class RrxBuildNumberData : RrxParametersData, RrxIEvents
	{
		/// <summary>
		/// A new Guid is created for each instance in the constructor and returned by
		/// getEventHandlerId, so every instance is a distinct event handler.
		/// </summary>
		protected Guid mId;
		private readonly List<RrxBuildNumberHistoryData> mHistory;
		private Modules mModule;
		private int mnCurrentBuildNumber;
		private int mnCurrentDachExtensionsVersion;
		private string msCurrentDachExtensionsVersionStr;

		public RrxBuildNumberData(Modules module)
		{
			mHistory = new List<RrxBuildNumberHistoryData>();
			mModule = module;
			// Only kRoomQuantities (256) and kRoomBookInternational (1103) get a nonzero build
			// number; kRrxBase and every other module start at 0.
			if(Modules.kRoomQuantities == module)
			{
				mnCurrentBuildNumber = 256;
			}
			else if(Modules.kRoomBookInternational == module)
			{
				mnCurrentBuildNumber = 1103;
			}
            else if (Modules.kRrxBase == module)
            {
                mnCurrentBuildNumber = 0;
            }
            else
            {
                mnCurrentBuildNumber = 0;
            }
            // The extensions version is the same for every module and is kept both as the number
            // 2018 and as its text.
            mnCurrentDachExtensionsVersion = 2018;
            msCurrentDachExtensionsVersionStr = "2018";
			mId = Guid.NewGuid();
		}

		public virtual ResultStatus onEvent(System.Object obj, System.EventArgs args, Jalranix.RrxEnums.EventType eventType)
		{
			// Every other event type is ignored and still answered with kOk.
			if (eventType == EventType.kDocumentChanged || eventType == EventType.kDocumentOpened)
			{
				setBuildNumberForAllModules();
			}
			return ResultStatus.kOk;
		}

		public virtual Guid getEventHandlerId()
		{
			return mId;
		}

		/// <summary>
		/// str and strDetails are only overwritten when the base resource manager and the
		/// application list are both available; otherwise they keep the caller's values.
		/// </summary>
		public static void getBuildNumberToStringForAllModules(Modules MainModule, ref string str, ref string strDetails)
		{
			RrxResourceManager lRm = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
			RrxBuildNumberData lRRSB = null;
			RrxBuildNumberData lRShBB = null;
			List<RrxExternalApplication> lApp = Jalranix.RrxApplication.RrxApplicationManager.instance().Applications;

			bool bFromRacalculat = false;
			string wd = null;

			RrxParameterDefinitionShared def = null;
			Parameter param = null;

			Projects lProject = RrxResourceManagerProvider.getCurrentProject();

			if ((lRm != null) && (lApp != null))
			{
				// A MainModule outside these five leaves str untouched at this point.
				if (Modules.kAreaCalculation == MainModule)
				{
					str = lRm.getString("StrBuildNumberCmdTextAreaCalculation");
					strDetails = lRm.getString("StrBuildNumberDetailsCmdTextAreaCalculation");
				}
				else if (Modules.kWinderStair == MainModule)
				{
					str = lRm.getString("StrBuildNumberCmdTextWinderStair");
					strDetails = lRm.getString("StrBuildNumberDetailsCmdTextWinderStair");
				}
				else if(Modules.kRoomQuantities == MainModule)
				{
					str = lRm.getString("StrBuildNumberCmdTextRoomQuantities");					
					strDetails = lRm.getString("StrBuildNumberDetailsCmdTextRoomQuantities");
				}
                else if (Modules.kRoomBookInternational == MainModule)
                {
                    string s1 = lRm.getString("StrBuildNumberCmdTextRoombookExtension");
                    // For this module and kBuildingPartQuantities, the {BUILD_NUMBER} placeholder
                    // in the caption is filled with the fixed text "2018".
                    str = s1.Replace("{BUILD_NUMBER}", "2018");
                    strDetails = lRm.getString("StrBuildNumberDetailsCmdTextRoombookExtension");
                }
                else if (Modules.kBuildingPartQuantities == MainModule)
                {
                    string bu1 = lRm.getString("StrBuildNumberCmdTextBuildingPartQuantities");
                    str = bu1.Replace("{BUILD_NUMBER}", "2018");
                    strDetails = lRm.getString("StrBuildNumberDetailsCmdTextBuildingPartQuantities");
                }
                // Each registered application whose module matches MainModule gets a temporary
                // instance, loaded from the active document's project information and handed str
                // and strDetails with the flag true. The loop also notes whether any
                // kRoomQuantities application is registered.
                foreach (RrxExternalApplication lApplic in lApp)
				{
					if (lApplic != null)
					{
						if (lApplic.module() == MainModule)
						{
							using (lRRSB = new RrxBuildNumberData(lApplic.module()))
							{
								lRRSB.getParameters(RrxContext.currentContext().document().ProjectInformation);
								lRRSB.getBuildNumberToString(ref str, ref strDetails, true);
							}
						}
						if (lApplic.module() == Modules.kRoomQuantities)
						{
							bFromRacalculat = true;
						}
					}
				}
				// Without a registered kRoomQuantities application, the room book international
				// text still gets room quantities details. They are read from project information
				// only if the shared parameter definition exists, the parameter exists and reading
				// succeeds. Each early return leaves str and strDetails as already built.
				if (bFromRacalculat == false)
				{
					if (MainModule == Modules.kRoomBookInternational)
					{
						using (lRShBB = new RrxBuildNumberData(Modules.kRoomQuantities))
						{
							def = lRShBB.ParameterDefinition as Jalranix.RrxParameters.RrxParameterDefinitionShared;
							if (def == null)
							{
								return;
							}
							def.getParameter(RrxContext.currentContext().document().ProjectInformation, false, ref param);
							if (param == null)
							{
								return;
							}
							if (lRShBB.getParameters(RrxContext.currentContext().document().ProjectInformation) != ResultStatus.kOk)
							{
								return;
							}
							// Only strDetails is passed through here; the caption goes into the
							// local wd, so str stays as built above.
							lRShBB.getBuildNumberToString(ref wd, ref strDetails, false);
						}
					}
				}
			}
		}

		public Modules Module
		{
			get { return mModule; }
			set { mModule = value; }
		}

		public int CurrentBuildNumber
		{
			get { return mnCurrentBuildNumber; }
			set { mnCurrentBuildNumber = value; }
		}

		public int CurrentDachExtensionsVersion
		{
			get { return mnCurrentDachExtensionsVersion; }
			set { mnCurrentDachExtensionsVersion = value; }
		}

		public string CurrentDachExtensionsVersionStr
		{
			get { return msCurrentDachExtensionsVersionStr; }
			set { msCurrentDachExtensionsVersionStr = value; }
		}

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
