/*
 * Provides static helpers that Revit add-in UI code uses to turn wall boundary locations into
 * indexes and localized strings, enable or create ribbon panels, work out a display family name
 * for an element, and format WinForms grids. Localized text comes from the base-module resource
 * manager, and ribbon tab names come from the startup resource manager. Ribbon and journal calls
 * go through the current BrxContext. One shared BrxUiUtil object is created on demand by
 * getInstance and stored in the inherited mInstance field; the other helpers are static and hold
 * no state of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using System.Windows;
using System.Windows.Forms;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;


namespace Jalranix.BrxUi
{
	/// <summary>
	/// Most members are static; the object itself matters only as the shared instance kept in the
	/// inherited mInstance, and for the Dispose and finalizer paths that both reach destroy.
	/// </summary>
	public class BrxUiUtil : BrxUiUtilBase
	{
		public BrxUiUtil() : base()
		{
		}
		
		/// <summary>
		/// The finalizer calls destroy directly, apart from the Dispose path, so destroy may run twice for
		/// one object.
		/// </summary>
		~BrxUiUtil()
		{
			destroy();
		}
		
		public override void writeJournalText(String txt)
		{
			// A null text is ignored. Otherwise the comment goes to the Revit journal of the
			// current context's application, and the false argument asks for no timestamp.
			if (null != txt)
			{
				Jalranix.BrxUtils.BrxContext ctx = Jalranix.BrxUtils.BrxContext.currentContext();
				ctx.application().WriteJournalComment(txt, false);
			}
			
		}

		/// <summary>
		/// Matches the text against localized resource strings, so it only recognises text in the
		/// current UI language. Text that matches none of the three checked strings, including the
		/// finish string itself, falls through to Finish. The ref parameter is only read.
		/// </summary>
		public static Autodesk.Revit.DB.SpatialElementBoundaryLocation String2SpatialElementBoundaryLocation(ref String str)
		{
			BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (str == resMgr.getString("IDS_WALL_FINISH_WALL_CORE_CENTER"))
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreCenter;
			}
			if (str == resMgr.getString("IDS_WALL_FINISH_WALL_CORE_LAYER"))
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreBoundary;
			}
			if (str == resMgr.getString("IDS_WALL_FINISH_WALL_CENTER"))
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.Center;
			}
			return Autodesk.Revit.DB.SpatialElementBoundaryLocation.Finish;
		}

		/// <summary>
		/// Uses the same index order as SpatialElementBoundaryLocation2Int: 0 CoreCenter, 1
		/// CoreBoundary, 2 Center. Any other index, including 3 or a negative one, gives Finish, so
		/// int2SpatialElementBoundaryLocation(SpatialElementBoundaryLocation2Int(x)) returns x for
		/// all four values.
		/// </summary>
		public static Autodesk.Revit.DB.SpatialElementBoundaryLocation int2SpatialElementBoundaryLocation(int idx)
		{
			if (0 == idx)
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreCenter;
			}
			if (1 == idx)
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreBoundary;
			}
			if (2 == idx)
			{
				return Autodesk.Revit.DB.SpatialElementBoundaryLocation.Center;
			}
			return Autodesk.Revit.DB.SpatialElementBoundaryLocation.Finish;
		}

		/// <summary>
		/// The reverse of int2SpatialElementBoundaryLocation. -1 is returned only for a value
		/// outside the four handled members, and it maps back to Finish.
		/// </summary>
		public static int SpatialElementBoundaryLocation2Int(Autodesk.Revit.DB.SpatialElementBoundaryLocation blt)
		{
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreCenter == blt)
			{
				return 0;
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreBoundary == blt)
			{
				return 1;
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.Center == blt)
			{
				return 2;
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.Finish == blt)
			{
				return 3;
			}
			return -1;
		}

		/// <summary>
		/// Uses the same resource keys that String2SpatialElementBoundaryLocation compares against,
		/// so a string produced here converts back to the same value.
		/// </summary>
		public static String SpatialElementBoundaryLocation2String(Autodesk.Revit.DB.SpatialElementBoundaryLocation blt)
		{
			BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreCenter == blt)
			{
				return resMgr.getString("IDS_WALL_FINISH_WALL_CORE_CENTER");
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.CoreBoundary == blt)
			{
				return resMgr.getString("IDS_WALL_FINISH_WALL_CORE_LAYER");
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.Center == blt)
			{
				return resMgr.getString("IDS_WALL_FINISH_WALL_CENTER");
			}
			if (Autodesk.Revit.DB.SpatialElementBoundaryLocation.Finish == blt)
			{
				return resMgr.getString("IDS_WALL_FINISH_WALL_FINISH");
			}
			return "UnKnOwN";
		}

		/// <summary>
		/// Stops the user from dragging the row header width. Callers that size headers in code,
		/// such as gridHandler_OnRowPostPaint with autosize, can still change it. Always returns
		/// kOk.
		/// </summary>
		public static Jalranix.BrxEnums.ResultStatus fixDataGridView(ref DataGridView grid)
		{
			grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Returns kFail only when the name is null or the startup resource manager is missing. If
		/// no panel on the tab has that name, nothing changes and kOk is still returned.
		/// </summary>
		public static Jalranix.BrxEnums.ResultStatus enableModuleRibbonPanel(String  moduleName, bool enabled)
		{
			if (null == moduleName)
			{
				return ResultStatus.kFail;
			}
			BrxResourceManager startupResMgr = BrxResourceManagerProvider.getStartupResourceManager(Modules.kBrxBase);
			if (null == startupResMgr)
			{
				return ResultStatus.kFail;
			}
			String tabName = startupResMgr.getString("RibbonTabQuantification");
			// Matching is by exact panel Name. Every item of every matching panel on the tab is
			// switched, and null panels and items are skipped.
			foreach (RibbonPanel panel in Jalranix.BrxUtils.BrxContext.currentContext().GetRibbonPanels(tabName))
			{
				if (null == panel || moduleName != panel.Name)
				{
					continue;
				}
				IList<RibbonItem> items = panel.GetItems();
				if (null == items)
				{
					continue;
				}
				foreach (RibbonItem item in items)
				{
					if (null == item)
					{
						continue;
					}
					item.Enabled = enabled;
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The panel name comes from the module resource manager and the tab name from the startup
		/// one, so both must be present. An existing panel with that exact name is reused; if there
		/// is none, a new panel is created on the tab.
		/// </summary>
		public static Jalranix.BrxEnums.ResultStatus getApplicationRibbonPannel(ref RibbonPanel ribbonPanel)
		{
			BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (null == resMgr)
			{
				return ResultStatus.kFail;
			}
			BrxResourceManager startupResMgr = BrxResourceManagerProvider.getStartupResourceManager(Modules.kBrxBase);
			if (null == startupResMgr)
			{
				return ResultStatus.kFail;
			}
			String panelName = resMgr.getString("RibbonPannelAppName");
			String tabName = startupResMgr.getString("RibbonTabQuantification");
			if (null == panelName)
			{
				return ResultStatus.kFail;
			}
			foreach (RibbonPanel panel in Jalranix.BrxUtils.BrxContext.currentContext().GetRibbonPanels(tabName))
			{
				// The out value is set on every pass, but when no name matches it is replaced by
				// the result of CreateRibbonPanel below.
				ribbonPanel = panel;
				if (null != panel && panel.Name.CompareTo(panelName) == 0)
				{
					return ResultStatus.kOk;
				}
			}
			ribbonPanel = Jalranix.BrxUtils.BrxContext.currentContext().CreateRibbonPanel(tabName, panelName);
			if (null != ribbonPanel)
			{
				return ResultStatus.kOk;
			}
			return ResultStatus.kFail;
		}

		/// <summary>
		/// The first call creates the object and stores it in the inherited mInstance. Later calls
		/// return that stored object as long as it is a BrxUiUtil.
		/// </summary>
		public static BrxUiUtil getInstance()
		{
			BrxUiUtil instance = mInstance as BrxUiUtil;
			if (null==instance)
			{
				instance  = new BrxUiUtil();
				if (null==instance)
				{
					return null;
				}
				mInstance = instance ;
			}
			return instance;
		}
		
		/// <summary>
		/// Family instances report their symbol's family name. Other elements are classified by
		/// category id, often using their element type, and get a localized resource name. The
		/// result is kOk whenever familyName ends up non-null. This includes a value the caller
		/// passed in that no branch replaced, as happens for an unlisted category or a wall kind
		/// other than the three checked.
		/// </summary>
		public static ResultStatus getElementFamilyName(Element elem, ref String familyName )
		{
			BrxResourceManager resMgr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
			if (null == resMgr)
			{
				return ResultStatus.kFail;
			}
			if (null == elem)
			{
				return ResultStatus.kFail;
			}

			FamilyInstance instance = elem as FamilyInstance;
			if (null != instance)
			{
				if (null == instance.Symbol)
				{
					return ResultStatus.kFail;
				}
				if (null == instance.Symbol.Family)
				{
					return ResultStatus.kFail;
				}
				familyName = instance.Symbol.Family.Name;
				return ResultStatus.kOk;
			}

			if (null != elem.Category)
			{
				ElementType elemType = null;
				// The element type is looked up once, here. Only the wall, roof and ceiling
				// branches use it, and they fail when it is not the expected type class.
				if (null != elem.GetTypeId())
				{
					elemType = BrxElementId.getElement(elem.GetTypeId()) as ElementType;
				}

				switch (elem.Category.Id.IntegerValue)
				{
					case -2000011:
					case -2000170:
					{
						WallType wallType = elemType as WallType;
						if (null == wallType)
						{
							return ResultStatus.kFail;
						}
						// The name is chosen by wall kind. If the kind is none of the three
						// checked, familyName keeps its incoming value.
						if (WallKind.Basic == wallType.Kind)
						{
							familyName = resMgr.getString("FamilyWallBasic");
						}
						else if (WallKind.Curtain == wallType.Kind)
						{
							familyName = resMgr.getString("FamilyWallCurtain");
						}
						else if (WallKind.Stacked == wallType.Kind)
						{
							familyName = resMgr.getString("FamilyWallStacked");
						}
						break;
					}
					case -2003500:
						familyName = resMgr.getString("FamilyWallStacked");
						break;
					case -2000032:
						familyName = resMgr.getString("FamilyFloor");
						break;
					case -2000035:
					{
						RoofType roofType = elemType as RoofType;
						if (null == roofType)
						{
							return ResultStatus.kFail;
						}
						// A roof type with a compound structure gets the basic-roof name. One
						// without a compound structure gets the glazing name.
						if (null != roofType.GetCompoundStructure())
						{
							familyName = resMgr.getString("FamilyRoofBasic");
						}
						else
						{
							familyName = resMgr.getString("FamilyRoofGlazing");
						}
						break;
					}
					case -2000038:
					{
						HostObjAttributes ceilingType = elemType as HostObjAttributes;
						if (null == ceilingType)
						{
							return ResultStatus.kFail;
						}
						// The ceiling test runs the other way round from the roof test: no
						// compound structure gives the basic name, and a compound structure gives
						// the compound name.
						if (null == ceilingType.GetCompoundStructure())
						{
							familyName = resMgr.getString("FamilyCeilingBasic");
						}
						else
						{
							familyName = resMgr.getString("FamilyCeilingCompound");
						}
						break;
					}
					case -2000997:
					case -2000999:
					case -2000898:
					case -2000899:
					case -2000897:
					case -2000994:
					case -2000995:
						familyName = resMgr.getString("FamilyOpening");
						break;
					case -2000996:
						familyName = resMgr.getString("FamilyShaftOpening");
						break;
					case -2000066:
						familyName = resMgr.getString("FamilyRoomSeparationLine");
						break;
					case -2000181:
					{
						// The generic sweep name is the fallback. When the sweep's profile
						// resolves to a FamilySymbol, the name becomes "Family: Type". For
						// example, family "Cornice" with type "Large" gives "Cornice: Large".
						familyName = resMgr.getString("FamilySweep");
						WallSweep sweep = elem as WallSweep;
						if (null != sweep && null != sweep.GetWallSweepInfo())
						{
							FamilySymbol profile = BrxElementId.getElement(sweep.GetWallSweepInfo().ProfileId) as FamilySymbol;
							if (null != profile)
							{
								familyName = profile.Family.Name + ": " + profile.Name;
							}
						}
						break;
					}
					case -2000182:
					{
						familyName = resMgr.getString("FamilyReveal");
						WallSweep reveal = elem as WallSweep;
						if (null != reveal && null != reveal.GetWallSweepInfo())
						{
							FamilySymbol profile = BrxElementId.getElement(reveal.GetWallSweepInfo().ProfileId) as FamilySymbol;
							if (null != profile)
							{
								familyName = profile.Family.Name + ": " + profile.Name;
							}
						}
						break;
					}
					case -2000171:
						familyName = resMgr.getString("FamilyCurtainWallMullion");
						break;
					case -2000090:
					case -2000340:
						familyName = resMgr.getString("FamilyCurtainSystem");
						break;
					case -2001393:
						familyName = resMgr.getString("FamilyRoofSoffit");
						break;
					case -2001390:
						familyName = resMgr.getString("FamilyFascia");
						break;
					case -2001391:
						familyName = resMgr.getString("FamilyGutter");
						break;
					case -2001336:
					{
						// The generic truss name stays unless the truss has a truss type, in which
						// case that type's family name replaces it.
						familyName = resMgr.getString("FamilyTruss");
						Truss truss = elem as Truss;
						if (null != truss && null != truss.TrussType)
						{
							FamilySymbol trussType = truss.TrussType;
							if (null != trussType)
							{
								familyName = trussType.Family.Name;
							}
						}
						break;
					}
					case -2000126:
						familyName = resMgr.getString("FamilyStairsRailing");
						break;
					case -2000948:
						familyName = resMgr.getString("FamilyRailingSupport");
						break;
					case -2000949:
						familyName = resMgr.getString("FamilyRailingTermination");
						break;
					case -2001327:
						familyName = resMgr.getString("FamilyBeamSystem");
						break;
					case -2001392:
						familyName = resMgr.getString("FamilySlabEdge");
						break;
					case -2001300:
						// The isolated test runs first, then the wall-foundation test. Any
						// foundation that passes neither is named as a slab foundation.
						if (BrxUtil.isIsolatedFoundation(elem))
						{
							familyName = resMgr.getString("FamilyStructuralFoundationIsolated");
						}
						else if (BrxUtil.isWallFoundation(elem))
						{
							familyName = resMgr.getString("FamilyStructuralFoundationWall");
						}
						else
						{
							familyName = resMgr.getString("FamilyStructuralFoundationSlab");
						}
						break;
					case -2000175:
						familyName = resMgr.getString("FamilyRailings");
						break;
					case -2000946:
					case -2000913:
						familyName = resMgr.getString("FamilyTopRail");
						break;
					case -2000947:
					case -2000911:
						familyName = resMgr.getString("FamilyHandRail");
						break;
					case -2000120:
						familyName = resMgr.getString("FamilyStairs");
						break;
					case -2000920:
						familyName = resMgr.getString("FamilyStairLanding");
						break;
					case -2000952:
						familyName = resMgr.getString("FamilyStairSupports");
						break;
					case -2000919:
						familyName = resMgr.getString("FamilyStairRuns");
						break;
					case -2000123:
						familyName = resMgr.getString("FamilyStairStringerCarriage");
						break;
					case -2000180:
						familyName = resMgr.getString("FamilyRamp");
						break;
				}
			}

			if (null != familyName)
			{
				return ResultStatus.kOk;
			}
			return ResultStatus.kFail;
		}



		/// <summary>
		/// When enabled, Color.Empty clears the explicit text colour so the grid goes back to its
		/// inherited or default ForeColor. When disabled, the system GrayText colour makes the grid
		/// look inactive.
		/// </summary>
		public static void enableGridCtrl(DataGridView ctrl, bool enabled)
		{
			if (null!=ctrl)
			{
				ctrl.Enabled = enabled;
				if (true==enabled)
				{
					ctrl.ForeColor  = System.Drawing.Color.Empty;
				}else
				{
					System.Drawing.Color color  = System.Drawing.SystemColors.GrayText;
					ctrl.ForeColor = color;
				}
			}
		}


		/// <summary>
		/// Looks for the property grid's inner grid-view child by its full type name, compared
		/// case-insensitively with the invariant culture. Through reflection it replaces that
		/// child's non-public serviceProvider field with a BrxUiCustomServiceProvider that wraps
		/// the outer grid. Always returns kOk.
		/// </summary>
		public static ResultStatus enablePropGridTaskDialog(PropertyGrid propGrid)
		{
			foreach(Control c in
				propGrid.Controls)
			{
				if (null==c)
				{
					continue;
				}
				if (string.Compare(c.GetType().FullName,"System.Windows.Forms.PropertyGridInternal.PropertyGridView",true, System.Globalization.CultureInfo.InvariantCulture)==0)
				{
					c.GetType().GetField("serviceProvider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, new BrxUiCustomServiceProvider(propGrid));
				}

			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Draws a 1-based row number in the row header, padded on the left to the digit count of
		/// RowCount. For example, with RowCount 120 and RowIndex 4, the text is "  5".
		/// </summary>
		public static void gridHandler_OnRowPostPaint(DataGridView gridCtrl, object sender, DataGridViewRowPostPaintEventArgs e, bool autosize)
		{
			System.Text.StringBuilder stringBuilder;
			int digitLength = gridCtrl.RowCount.ToString().Length;
			stringBuilder = new System.Text.StringBuilder(digitLength);
			stringBuilder.Append(e.RowIndex + 1);

			if (stringBuilder.Length < digitLength)
			{
				while (stringBuilder.Length < digitLength)
				{
					stringBuilder.Insert(0, " ");
				}
			}
			System.Drawing.SizeF stringSize = e.Graphics.MeasureString(stringBuilder.ToString(), gridCtrl.Font);
			
			// With autosize, the header width only ever grows, to the measured text width plus 20
			// pixels. Drawing the number at X+15 leaves about 5 pixels on the right.
			if (true==autosize)
			{
				int iwid = (int)(stringSize.Width + 20f);
				if(gridCtrl.RowHeadersWidth < iwid)
				{
					gridCtrl.RowHeadersWidth = (int)(stringSize.Width + 20f);
				}
			}

			System.Drawing.Point topLeft = e.RowBounds.Location;
			
			System.Drawing.Rectangle rowBounds = e.RowBounds;
			float rowHeight = rowBounds.Height;
			// Centers the text vertically in the row. For example, with a row height of 22 and a
			// text height of 14, the text is drawn 4 pixels below the row top.
			double verticalOffset = (rowHeight - stringSize.Height) * 0.5;
			
			e.Graphics.DrawString(stringBuilder.ToString(), gridCtrl.Font, System.Drawing.SystemBrushes.ControlText, topLeft.X + 15, (float)((float)topLeft.Y + verticalOffset));
		}

		/// <summary>
		/// Names only the first character of the string, through a table indexed by character code.
		/// For example, "Abc" gives code 65 and returns "\"A\" (Latin Capital letter A)".
		/// </summary>
		public static string ToEnglishName(string str)
		{
			string[] names = new string[] 
			{ 
			    "Null character",						// 0
			    "Start of Heading",
			    "Start of Text",
			    "End-of-text character",
			    "End-of-transmission character",
			    "Enquiry character",
			    "Acknowledge character",
			    "Bell character",
			    "Backspace",							// 8
			    "Horizontal tab",						// 9
			    "Line feed",							// 10
			    "Vertical tab",
			    "Form feed",
			    "Carriage return",						// 13
			    "Shift Out",
			    "Shift In",								// 15
			    "Data Link Escape",
			    "Device Control 1",
			    "Device Control 2",
			    "Device Control 3",
			    "Device Control 4",
			    "Negative-acknowledge character",
			    "Synchronous Idle",
			    "End of Transmission Block",			// 0x17
			    "Cancel character",						// 0x18
			    "End of Medium",						
			    "Substitute character",					// 0x1A
			    "Escape character",						// 0x1B
			    "File Separator",
			    "Group Separator",
			    "Record Separator",
			    "Unit Separator",						// 0x1F
			    "Space",								// 0x20
			    "Exclamation mark",
			    "Quotation mark",
			    "Number sign",
			    "Dollar sign",
			    "Percent sign",
			    "Ampersand",
			    "Apostrophe",
			    "Left parenthesis",
			    "Right parenthesis",					// 0x29
			    "Asterisk",								// 0x2A
			    "Plus sign",							// 0x2B
			    "Comma",								// 0x2C
			    "Hyphen-minus",							// 0x2D
			    "Full stop",							// 0x2E
			    "Slash",								// 0x2F
			    "Digit Zero",
			    "Digit One",
			    "Digit Two",
			    "Digit Three",
			    "Digit Four",
			    "Digit Five",
			    "Digit Six",
			    "Digit Seven",
			    "Digit Eight",
			    "Digit Nine",
			    "Colon",								// 0x3A
			    "Semicolon",							// 0x3B
			    "Less-than sign",						// 0x3C
			    "Equal sign",
			    "Greater-than sign",
			    "Question mark",
			    "At sign",								// 0x40
			    "Latin Capital letter A",
			    "Latin Capital letter B",
			    "Latin Capital letter C",
			    "Latin Capital letter D",
			    "Latin Capital letter E",
			    "Latin Capital letter F",
			    "Latin Capital letter G",
			    "Latin Capital letter H",
			    "Latin Capital letter I",
			    "Latin Capital letter J", 
			    "Latin Capital letter K",
			    "Latin Capital letter L",
			    "Latin Capital letter M",
			    "Latin Capital letter N",
			    "Latin Capital letter O",
			    "Latin Capital letter P",
			    "Latin Capital letter Q",
			    "Latin Capital letter R",
			    "Latin Capital letter S",
			    "Latin Capital letter T",
			    "Latin Capital letter U",
			    "Latin Capital letter V",
			    "Latin Capital letter W",
			    "Latin Capital letter X",
			    "Latin Capital letter Y",
			    "Latin Capital letter Z",	// 0x5A
			    "Left Square Bracket",
			    "Backslash",
			    "Right Square Bracket",
			    "Circumflex accent",
			    "Low line",
			    "Grave accent",		// 0x60
			    "Latin Small Letter A",
			    "Latin Small Letter B",
			    "Latin Small Letter C",
			    "Latin Small Letter D",
			    "Latin Small Letter E",
			    "Latin Small Letter F",
			    "Latin Small Letter G",
			    "Latin Small Letter H",
			    "Latin Small Letter I",
			    "Latin Small Letter J",
			    "Latin Small Letter K",
			    "Latin Small Letter L",
			    "Latin Small Letter M",
			    "Latin Small Letter N",
			    "Latin Small Letter O",
			    "Latin Small Letter P",
			    "Latin Small Letter Q",
			    "Latin Small Letter R",
			    "Latin Small Letter S",
			    "Latin Small Letter T",
			    "Latin Small Letter U",
			    "Latin Small Letter V",
			    "Latin Small Letter W",
			    "Latin Small Letter X",
			    "Latin Small Letter Y",
			    "Latin Small Letter Z",// 0x7A
			    "Left Curly Bracket"		,// 0x7B
			    "Vertical bar"			,// 0x7C
			    "Right Curly Bracket",
			    "Tilde"					,// 0x7E
			    "Delete"					// 0x7F
			};

			// An empty string leaves the default code 32, so the result describes a space: "\" \"
			// (Space)".
			char c = (char)32;

			if (str.Length > 0)
			{
				c = str[0];
			}

			int nIndex = c;
			// Codes past the end of the table have no name, so only the quoted character is
			// returned; for example, 'é' gives "\"é\"".
			if (nIndex < names.Length)
			{
				return "\"" + c + "\" (" + names[nIndex] + ")";
			}
			else
			{
				string strQot = "\"";
				return strQot+c+strQot;
			}

		}


		/// <summary>
		/// Dispose(true) runs destroy before base disposal. The finalizer path passes false, skips
		/// destroy here, and goes straight to base.Dispose(false).
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The base class is disposed even if destroy throws.
			if (disposing)
			{
				try {
					destroy();
				}
				finally {
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		
		/// <summary>
		/// Reached from both Dispose(true) and the finalizer, so anything added here must tolerate
		/// being called more than once on one object and being called during finalization.
		/// </summary>
		void destroy()
		{
		}

	}
}
