/*
 * Supplies the add-in's user-interface helpers as a lazily created singleton stored in the base
 * class's static instance field. It covers ending a highlight pass, translating
 * SpatialElementBoundaryLocation values to and from integers and resource strings, drawing row
 * numbers and enabled looks on DataGridView controls, enabling or finding ribbon panels on the tab
 * named by a startup resource string, and hooking a custom service provider into a PropertyGrid.
 * It also derives a display family name for a Revit element from its family or category, and names
 * the first character of a string. Most members are static and reach Revit through
 * RrxContext.currentContext() and text through resource managers from RrxResourceManagerProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;
using Jalranix.RrxData;

namespace Jalranix
{
    namespace RrxUi
    {
        /// <summary>
        /// Instance members carry the highlight state and journal output. Everything else is static
        /// and needs no instance.
        /// </summary>
        public class RrxUiUtil : RrxUiUtilBase
        {
            /// <summary>
            /// Raw category id values, compared directly with Category.Id.IntegerValue in
            /// getElementFamilyName alongside the BuiltInCategory checks.
            /// </summary>
            private const int CategoryIdStackedWalls = -2003500;
            private const int CategoryIdRailings = -2000175;
            private const int CategoryIdTopRail = -2000946;

            /// <summary>
            /// Element ids that endHighlight deletes from the current document and then clears. The
            /// list is owned by the singleton instance, so it carries over from call to call until
            /// endHighlight runs.
            /// </summary>
            private readonly List<ElementId> mElementsToDeleteFromHighlight = new List<ElementId>();
            #region Constructor and Desctructor
            public RrxUiUtil()
            {
            }

            /// <summary>
            /// Standard dispose pattern: on an explicit dispose, managed cleanup runs first. The
            /// base dispose sits in a finally block so base cleanup still happens if releaseManaged
            /// throws.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                        releaseManaged();
                    }
                    finally
                    {
                        base.Dispose(true);
                    }
                }
                else
                {
                    base.Dispose(false);
                }
            }
            #endregion

            /// <summary>
            /// A null text is silently ignored. Any other text is written as a comment into the
            /// Revit journal through the current context's application object, with false as the
            /// second argument.
            /// </summary>
            public override void writeJournalText(string txt)
            {
                if (txt != null)
                    RrxContext.currentContext().application().WriteJournalComment(txt, false);
            }
                  
            /// <summary>
            /// A one-shot highlight: startHighlight on the base is called with true, then
            /// endHighlight runs at once. The result comes only from endHighlight.
            /// </summary>
            public override ResultStatus doHighlight(Object dialog)
            {
                startHighlight(dialog, true);
                return endHighlight(dialog);
            }

            /// <summary>
            /// Deletion of the pending element ids happens before the context type is checked. So
            /// the list is emptied even when obj is not an RrxHighlightContext and kError is
            /// returned.
            /// </summary>
            public override ResultStatus endHighlight(Object obj)
            {
                if (mElementsToDeleteFromHighlight.Count > 0)
                {
                    RrxContext.currentContext().document().Delete(mElementsToDeleteFromHighlight);
                }
                // Clearing after the delete keeps a later call from trying to delete the same ids
                // a second time.
                mElementsToDeleteFromHighlight.Clear();

                RrxHighlightContext context = obj as RrxHighlightContext;
                if (context == null) 
                {
                    return ResultStatus.kError;
                }
                
                // Furniture elements are recolored only when there is at least one id and a view
                // id. Without a view id the color step is skipped and the result is still kOk.
                if (context.FurnitureElementIds != null && context.FurnitureElementIds.Count > 0 && context.ViewId != null)
                {
                    Autodesk.Revit.DB.View v = context.ViewId.getElement() as Autodesk.Revit.DB.View;
                    RrxUtil.setElementsColor(context.FurnitureElementIds, Colors.kBlack, v);
                }

                return ResultStatus.kOk;
            }

            private void releaseManaged()
            { 

            }
            #region Singleton
            /// <summary>
            /// The instance lives in RrxUiUtilBase.mInstance. If that field is empty or holds
            /// another RrxUiUtilBase subtype, the cast yields null and a new RrxUiUtil replaces it.
            /// Later calls then return that same object.
            /// </summary>
            public static RrxUiUtil getInstance()
            {
                RrxUiUtil instance = RrxUiUtilBase.mInstance as RrxUiUtil;
                if (instance == null)
                {
                    instance = new RrxUiUtil();
                    if (instance == null)
                    {
                        return null;
                    }
                    RrxUiUtilBase.mInstance = instance;
                }
                return instance;
            }

            #endregion

            #region Convert Functions
            /// <summary>
            /// Maps CoreBoundary, CoreCenter, Center and Finish to 0 to 3 in that order, and any
            /// other value to -1. This is the inverse of int2BoundaryLocationType for those four
            /// values.
            /// </summary>
            public static int BoundaryLocationType2Int(SpatialElementBoundaryLocation blt)
            {
                if (SpatialElementBoundaryLocation.CoreBoundary == blt) { return 0; }
                if (SpatialElementBoundaryLocation.CoreCenter == blt) { return 1; }
                if (SpatialElementBoundaryLocation.Center == blt) { return 2; }
                if (SpatialElementBoundaryLocation.Finish == blt) { return 3; }
                return -1;
            }

            /// <summary>
            /// Each of the four known values is looked up as a localized string from the base
            /// module's resource manager. Any other value gets a fixed literal fallback instead of
            /// a resource.
            /// </summary>
            public static string BoundaryLocationType2String(SpatialElementBoundaryLocation blt)
            {
                RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                if (SpatialElementBoundaryLocation.CoreBoundary == blt) { return resourceManager.getString("IDS_WALL_FINISH_WALL_CORE_CENTER"); }
                if (SpatialElementBoundaryLocation.CoreCenter == blt) { return resourceManager.getString("IDS_WALL_FINISH_WALL_CORE_LAYER"); }
                if (SpatialElementBoundaryLocation.Center == blt) { return resourceManager.getString("IDS_WALL_FINISH_WALL_CENTER"); }
                if (SpatialElementBoundaryLocation.Finish == blt) { return resourceManager.getString("IDS_WALL_FINISH_WALL_FINISH"); }
                return "UnKnOwN";
            }

            /// <summary>
            /// Every index other than 0, 1 or 2 maps to Finish. So -1 from
            /// BoundaryLocationType2Int, or an out-of-range 7, round-trips to Finish rather than
            /// failing.
            /// </summary>
            public static SpatialElementBoundaryLocation int2BoundaryLocationType(int idx) 
            {
                if (0 == idx) { return SpatialElementBoundaryLocation.CoreBoundary; }
                if (1 == idx) { return SpatialElementBoundaryLocation.CoreCenter; }
                if (2 == idx) { return SpatialElementBoundaryLocation.Center; }
                return SpatialElementBoundaryLocation.Finish;
            }
            #endregion

            #region UI

            #region Enable & Disable Grid Ctrl
            /// <summary>
            /// A null control is ignored. A disabled grid gets the system gray text color. Enabling
            /// sets ForeColor back to Color.Empty, so the grid again takes its inherited text color
            /// instead of keeping a fixed one.
            /// </summary>
            static public void enableGridCtrl(DataGridView ctrl , bool enabled)
            {
                if (ctrl != null)
                {
                    ctrl.Enabled = enabled;
                    if (enabled)
                        ctrl.ForeColor = System.Drawing.Color.Empty;
                    else
                    {
                        System.Drawing.Color clr = System.Drawing.SystemColors.GrayText;
                        ctrl.ForeColor = clr; 
                    }
                }
            }
            #endregion

            #region Grid Render
            /// <summary>
            /// Draws the 1-based row number into a row's header area during RowPostPaint. sender is
            /// not used, and gridCtrl supplies the font and row count.
            /// </summary>
            public static void gridHandler_OnRowPostPaint(DataGridView gridCtrl, Object sender,
                                    DataGridViewRowPostPaintEventArgs e, bool autosize)
            {
                int rowCount = gridCtrl.RowCount;
                // The pad width is the digit count of the total row count, so every row number
                // lines up on the right. Example: with 120 rows countLen is 3, and row index 4
                // becomes "  5".
                int countLen = rowCount.ToString().Length;

                StringBuilder strRowIdx = new StringBuilder(countLen);
                strRowIdx.Append(e.RowIndex + 1);

                if (strRowIdx.Length < countLen)
                {
                    while (strRowIdx.Length < countLen)
                    {
                        strRowIdx.Insert(0, " ");
                    }
                }

                SizeF size = e.Graphics.MeasureString(strRowIdx.ToString(), gridCtrl.Font);
                // Header width is the measured text width plus 20 pixels. With autosize the header
                // only grows when the number is wider and is never shrunk, so one long number
                // keeps the header wide.
                int width = (int)(size.Width + 20);
                if (autosize)
                {
                    if (gridCtrl.RowHeadersWidth < width)
                        gridCtrl.RowHeadersWidth = (int)(size.Width + 20);
                }
                Rectangle drawRect = e.RowBounds;
                Point p1 = drawRect.Location;

                int gridHeaderHeight = e.RowBounds.Height;
                float vertSpace = gridHeaderHeight;
                // Vertical offset that centers the text in the row. Example: a 22-pixel row and
                // 14-pixel text give y = 4. The text x position is 15 pixels into the row bounds.
                double y = (vertSpace - size.Height) / 2;

                e.Graphics.DrawString(strRowIdx.ToString(),
                    gridCtrl.Font,
                    SystemBrushes.ControlText,
                    p1.X + 15,
                    (float)(p1.Y + y));

            }
            #endregion

            #region For Ribbon
            /// <summary>
            /// Enables or disables every item of each panel on the tab whose Name exactly equals
            /// moduleName. Null panels and items are skipped. If no panel matches, nothing changes
            /// and kOk is still returned.
            /// </summary>
            public static ResultStatus enableModuleRibbonPanel(String moduleName, bool enabled)
            {
                if (moduleName == null)
                {
                    return ResultStatus.kError;
                }

                ResultStatus status = ResultStatus.kOk;
              
                // The tab name comes from the startup resource manager. A missing manager is
                // reported as kError before any ribbon lookup.
                RrxResourceManager sResMgr = RrxResourceManagerProvider.getStartupResourceManager(Modules.kRrxBase);
                if (sResMgr == null)
                {
                    return ResultStatus.kError;
                }

                String ribbonTab = sResMgr.getString("RibbonTabQuantification");
                List<RibbonPanel> tp = RrxContext.currentContext().GetRibbonPanels(ribbonTab);

                foreach(RibbonPanel rp in tp)
                { 
                    if(rp == null)
                    {
                        continue;
                    }

                    if (moduleName == rp.Name)
                    {
                        IList<RibbonItem> items = rp.GetItems();
                        if(items != null)
                        {
                            foreach(RibbonItem item in items)
                            {
                                if(item==null)
                                {
                                    continue;
                                }
                                item.Enabled = enabled;
                            }
                        }
                    }
                }


                return status;
            }


            #region Application     Ribbon Panel
            /// <summary>
            /// Finds a panel on the tab by name or creates it. The panel is handed back through
            /// ribbonPanel, and the result reports whether a panel is available.
            /// </summary>
            public static ResultStatus getApplicationRibbonPannel(String ribbonPanelName, String defaultTitle,
                                                        ref RibbonPanel ribbonPanel)
            {

                RrxResourceManager resourceMgr = RrxResourceManagerProvider.getStartupResourceManager(Modules.kRrxBase);

                String ribbonTab = resourceMgr.getString("RibbonTabQuantification");
                List<RibbonPanel> tps = RrxContext.currentContext().GetRibbonPanels(ribbonTab);
                foreach(RibbonPanel tp in tps)
                {
                    ribbonPanel = tp;
                    if(tp == null)
                    {
                        continue;
                    }
                    // The first panel whose Name compares equal under String.CompareTo, a
                    // culture-aware comparison, is returned as is. Its existing title is kept and
                    // defaultTitle is not applied.
                    if (tp.Name.CompareTo(ribbonPanelName) == 0)
                    {
                        return ResultStatus.kOk;
                    }
                }


                // No panel matched, so a new one is created on the same tab. Whatever the loop
                // left in ribbonPanel is overwritten by this result, including null when creation
                // fails.
                RibbonPanel rPanel = RrxContext.currentContext().CreateRibbonPanel(ribbonTab, ribbonPanelName);
                ribbonPanel = rPanel;

                if (rPanel == null)
                {
                    return ResultStatus.kError;
                }
                // defaultTitle is set only on newly created panels.
                rPanel.Title = defaultTitle;

                return ResultStatus.kOk;
            }
            #endregion



            #endregion

            #region From DataGridViewDrawing
            /// <summary>
            /// Turns off user resizing of the row header width. It returns kOk without checking
            /// grid.
            /// </summary>
            public static ResultStatus fixDataGridView(ref DataGridView grid)
            {
                grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                return ResultStatus.kOk;
            }
            #endregion

            #region From DataGridViewMulti
            /// <summary>
            /// Looks for child controls whose runtime type full name matches the internal
            /// PropertyGridView, compared case-insensitively with the invariant culture. Through
            /// reflection it replaces that view's private serviceProvider field with an
            /// RrxUiCustomServiceProvider built around propGrid, so the view's service lookups
            /// reach that provider.
            /// </summary>
            public static ResultStatus enablePropGridTaskDialog(PropertyGrid propGrid)
            {
                foreach (Control control in propGrid.Controls)
                {
                    if (control == null)
                        continue;
                    if (0 == string.Compare(control.GetType().FullName,
                                            "System.Windows.Forms.PropertyGridInternal.PropertyGridView",
                                             true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        control.GetType().GetField("serviceProvider",
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance).SetValue(control, new RrxUiCustomServiceProvider(propGrid));
                    }
                }
                return ResultStatus.kOk;
            }
            #endregion

            #region From ModuleUiUtil
            /// <summary>
            /// Resolves a display family name for an element. A FamilyInstance gives its family's
            /// name, and other elements get a localized name chosen by category. A missing resource
            /// manager, a null element, or a FamilyInstance without symbol or family returns
            /// kError.
            /// </summary>
            public static ResultStatus getElementFamilyName(Element elem, ref string familyName)
            {
                RrxResourceManager mgr = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
                if (mgr == null)
                {
                    return ResultStatus.kError;
                }
                if (elem == null)
                {
                    return ResultStatus.kError;
                }
                FamilyInstance fi = elem as FamilyInstance;
                if (fi != null)
                {
                    if (fi.Symbol == null)
                    {
                        return ResultStatus.kError;
                    }
                    if (fi.Symbol.Family == null)
                    {
                        return ResultStatus.kError;
                    }
                    familyName = fi.Symbol.Family.Name;
                    return ResultStatus.kOk;
                }

                // Category checks run in a fixed order and the first match wins. An element with
                // no category, or a category not listed here, leaves familyName as the caller
                // passed it.
                if (elem.Category != null)
                {
                    ElementType type = null;
                    // The element type is looked up once here and shared by the wall, roof and
                    // ceiling branches. Those branches return kError when the type is not of the
                    // expected class.
                    if (elem.GetTypeId() != null) 
                        type = elem.Document.GetElement(elem.GetTypeId()) as ElementType; 

                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallPanels)
                    {
                        WallType wType = type as WallType;
                        if (wType == null)
                        {
                            return ResultStatus.kError;
                        }
                        // Only the Basic, Curtain and Stacked kinds assign a name. A wall type of
                        // any other kind leaves familyName unchanged.
                        if (wType.Kind == WallKind.Basic)
                        {
                            familyName = mgr.getString("FamilyWallBasic");
                        }
                        else if (wType.Kind == WallKind.Curtain)
                        {
                            familyName = mgr.getString("FamilyWallCurtain");
                        }
                        else if (wType.Kind == WallKind.Stacked)
                        {
                            familyName = mgr.getString("FamilyWallStacked");
                        }
                    }

                    else if (elem.Category.Id.IntegerValue == CategoryIdStackedWalls)
                    {
                        familyName = mgr.getString("FamilyWallStacked");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                    {
                        // Floors take their name from the shared common string resources, keyed on
                        // the element, not from the base module's resource manager.
                        familyName = RrxUiCmnStringResources.instance().getElementNameByCategory(elem);
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                    {
                        RoofType host = type as RoofType;
                        if (host == null)
                        {
                            return ResultStatus.kError;
                        }
                        // For roofs, a type with a compound structure is named as a basic roof and
                        // one without as sloped glazing.
                        if (host.GetCompoundStructure() != null)
                        {
                            familyName = mgr.getString("FamilyRoofBasic");
                        }
                        else
                        {
                            familyName = mgr.getString("FamilyRoofSlopedGlazing");
                        }

                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
                    {
                        HostObjAttributes host = type as HostObjAttributes;
                        if (host == null)
                        {
                            return ResultStatus.kError;
                        }
                        // Ceilings use the opposite test from roofs: no compound structure gives
                        // the basic ceiling name, and a compound structure gives the compound
                        // name.
                        if (host.GetCompoundStructure() == null)
                        {
                            familyName = mgr.getString("FamilyCeilingBasic");
                        }
                        else
                        {
                            familyName = mgr.getString("FamilyCeilingCompound");
                        }
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                    {
                        familyName = mgr.getString("FamilyStructuralFoundation");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SWallRectOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ArcWallRectOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FloorOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoofOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CeilingOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ColumnOpening ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingOpening)
                    {
                        familyName = mgr.getString("FamilyOpening");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ShaftOpening)
                    {
                        familyName = mgr.getString("FamilyShaftOpening");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoomSeparationLines)
                    {
                        familyName = mgr.getString("FamilyRoomSeparationLine");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Cornices)
                    {
                        familyName = mgr.getString("FamilySweep");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Reveals)
                    {
                        familyName = mgr.getString("FamilyReveal");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StairsRailing ||
                        elem.Category.Id.IntegerValue == CategoryIdRailings)
                    {
                        familyName = mgr.getString("FamilyRailings");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Stairs)
                    {
                        familyName = mgr.getString("FamilyStairs");
                    }
                    else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ramps)
                    {
                        familyName = mgr.getString("FamilyRamps");
                    }
                    else if (elem.Category.Id.IntegerValue == CategoryIdTopRail)
                    {
                        familyName = mgr.getString("FamilyTopRailing");
                    }
                }
                // Success depends only on familyName being non-null at this point. A non-null
                // value passed in by the caller counts even if no branch set it. With a null
                // initial value, an unlisted category yields kError.
                if (familyName != null)
                {
                    return ResultStatus.kOk;
                }
                return ResultStatus.kError;
            }
            #endregion

            #region From DataGridViewHandleBkgndColor
            /// <summary>
            /// Describes only the first character of str, adding its English name when that
            /// character is 7-bit ASCII. Example: "Apple" returns the quoted A followed by (Latin
            /// Capital letter A).
            /// </summary>
            static public string ToEnglishName(string str)
            {
                // Use static array to hold the 128 ASCII characters.
                string[] charTable = {
                                         "Null character",           // 00
                                         "Start of Heading",         // 01
                                         "Start of Text",            // 02
                                         "End-of-text character",    // 03
                                         "End-of-transmission character",// 04
                                         "Enquiry character",        // 05
                                         "Acknowledge character",    // 06
                                         "Bell character",           // 07
                                         "Backspace",                // 08
                                         "Horizontal tab",           // 09
                                         "Line feed",                // 10
                                         "Vertical tab",             // 11
                                         "Form feed",                // 12
                                         "Carriage return",          // 13
                                         "Shift Out",                // 14
                                         "Shift In",                 // 15
                                         "Data Link Escape",         // 16
                                         "Device Control 1",         // 17
                                         "Device Control 2",         // 18
                                         "Device Control 3",         // 19
                                         "Device Control 4",         // 20
                                         "Negative-acknowledge character", // 21
                                         "Synchronous Idle",         // 22
                                         "End of Transmission Block", // 23
                                         "Cancel character",          // 24
                                         "End of Medium",             // 25
                                         "Substitute character",      // 26
                                         "Escape character",          // 27
                                         "File Separator",            // 28
                                         "Group Separator",           // 29
                                         "Record Separator",          // 30
                                         "Unit Separator",            // 31
                                         "Space",										// 32
                                         "Exclamation mark",					// 33
                                         "Quotation mark", 						// 34
							 "Number sign", 								// 35
							 "Dollar sign", 								// 36
							 "Percent sign", 								// 37
							 "Ampersand", 									// 38
							 "Apostrophe", 									// 39
							 "Left parenthesis", 						// 40
							 "Right parenthesis", 					// 41
							 "Asterisk",  									// 42
							 "Plus sign",  									// 43
							 "Comma",  											// 44
							 "Hyphen-minus",  							// 45
							 "Full stop",  									// 46
							 "Slash",  											// 47

							 "Digit Zero",  									// 48
							 "Digit One",  										// 49
							 "Digit Two",  										// 50
							 "Digit Three", 									// 51
							 "Digit Four",  									// 52
							 "Digit Five",  									// 53
							 "Digit Six",  										// 54
							 "Digit Seven",  									// 55
							 "Digit Eight",  									// 56
							 "Digit Nine",  									// 57

							 "Colon",  											// 58
							 "Semicolon",  										// 59
							 "Less-than sign",  							// 60
							 "Equal sign",  									// 61
							 "Greater-than sign",  						// 62
							 "Question mark",  								// 63
							 "At sign",  											// 64

							 "Latin Capital letter A", 				// 65
							 "Latin Capital letter B", 				// 66
							 "Latin Capital letter C", 				// 67
							 "Latin Capital letter D", 				// 68
							 "Latin Capital letter E", 				// 69
							 "Latin Capital letter F", 				// 70
							 "Latin Capital letter G", 				// 71
							 "Latin Capital letter H", 				// 72
							 "Latin Capital letter I", 				// 73
							 "Latin Capital letter J", 				// 74
							 "Latin Capital letter K", 				// 75
							 "Latin Capital letter L", 				// 76
							 "Latin Capital letter M", 				// 77
							 "Latin Capital letter N", 				// 78
							 "Latin Capital letter O", 				// 79
							 "Latin Capital letter P", 				// 80
							 "Latin Capital letter Q", 				// 81
							 "Latin Capital letter R", 				// 82
							 "Latin Capital letter S", 				// 83
							 "Latin Capital letter T", 				// 84
							 "Latin Capital letter U", 				// 85
							 "Latin Capital letter V", 				// 86
							 "Latin Capital letter W", 				// 87
							 "Latin Capital letter X", 				// 88
							 "Latin Capital letter Y", 				// 89
							 "Latin Capital letter Z", 				// 90

							 "Left Square Bracket",  					// 91
							 "Backslash",  										// 92
							 "Right Square Bracket",  				// 93
							 "Circumflex accent",  						// 94
							 "Low line",  										// 95
							 "Grave accent",  								// 96
								
							 "Latin Small Letter A", 					// 97
							 "Latin Small Letter B", 					// 98
							 "Latin Small Letter C", 					// 99
							 "Latin Small Letter D", 					// 100
							 "Latin Small Letter E", 					// 101
							 "Latin Small Letter F", 					// 102
							 "Latin Small Letter G", 					// 103
							 "Latin Small Letter H", 					// 104
							 "Latin Small Letter I", 					// 105
							 "Latin Small Letter J", 					// 106
							 "Latin Small Letter K", 					// 107
							 "Latin Small Letter L", 					// 108
							 "Latin Small Letter M", 					// 109
							 "Latin Small Letter N", 					// 110
							 "Latin Small Letter O", 					// 111
							 "Latin Small Letter P", 					// 112
							 "Latin Small Letter Q", 					// 113
							 "Latin Small Letter R", 					// 114
							 "Latin Small Letter S", 					// 115
							 "Latin Small Letter T", 					// 116
							 "Latin Small Letter U", 					// 117
							 "Latin Small Letter V", 					// 118
							 "Latin Small Letter W", 					// 119
							 "Latin Small Letter X", 					// 120
							 "Latin Small Letter Y", 					// 121
							 "Latin Small Letter Z", 					// 122
							 "Left Curly Bracket", 						// 123
							 "Vertical bar", 									// 124
							 "Right Curly Bracket", 					// 125
							 "Tilde", 												// 126
							 "Delete" };											// 127

                // Use a space as first character, if empty string is passed.
                char firstChar = ' ';
                // An empty string keeps the space default, so "" yields the quoted space followed
                // by (Space).
                if (str.Length > 0)
                {
                    firstChar = str[0];
                }

                // Check for ASCII characters.
                int uniCode = firstChar;
                // The table has 128 entries indexed by character code, so codes 0 to 127 get a
                // name. Any higher code, such as 233, returns only the quoted character.
                if (uniCode < charTable.Length)
                {
                    return "\"" + firstChar + "\" (" + charTable[uniCode] + ")";
                }
                else
                {
                    // If not ASCII character, return only the quoted character.
                    return "\"" + firstChar + "\"";
                }
            }
            #endregion

            #endregion
        }

    }

}
