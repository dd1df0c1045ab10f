/*
 * Builds a name-to-item lookup of the ribbon buttons in this application's panel so other code can
 * fetch a RibbonItem by name. init reads the panel name and the tab name from two resource
 * managers, clears the map, then walks each panel on that tab whose Name equals the panel name and
 * hands every item to collectItems, which recurses into pulldown and split buttons.
 * getRibbonItemByName only reads the map, so it finds nothing until init has run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.BrxUi
{
    class BrxUiRibbonUtils : IDisposable
    {

    	/// <summary>
    	/// Push buttons are keyed by ClassName but pulldown and split buttons by Name, so a lookup
    	/// must use the matching kind of key.
    	/// </summary>
    	readonly BrxMap mMap = new BrxMap();
        
        public ResultStatus init()
        {
            BrxResourceManager pResourcesMngr = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (pResourcesMngr == null)
            {
                return  ResultStatus.kInvalidInput;
            }

            string sAppName = pResourcesMngr.getString("RibbonPannelAppName");

            BrxResourceManager pStartupResourcesMngr = BrxResourceManagerProvider.getStartupResourceManager(Modules.kBaseUi);
            if (pStartupResourcesMngr == null)
            {
                return ResultStatus.kInvalidInput;
            }

            String sTabName = pStartupResourcesMngr.getString("RibbonTabQuantification");

            // Clearing first lets init be called again to rebuild the map without keeping items
            // from an earlier pass.
            mMap.removeAll();
            
            foreach (RibbonPanel panel in Jalranix.BrxUtils.BrxContext.currentContext().GetRibbonPanels(sTabName))
            {
                if (panel != null) {
                    if (sAppName == panel.Name)
                    {
                            IList<RibbonItem> tmpGetItems = panel.GetItems();
                            if (tmpGetItems != null)
                            {
                                // Traverse all the items in the pannel.
                                foreach (RibbonItem pPannelEl in tmpGetItems)
                                {
                                    if (pPannelEl != null) {
                                        // The status of each item is ignored, so one item that
                                        // fails does not stop the rest from being collected.
                                        ResultStatus result = collectItems(pPannelEl);
                                    }
                                }
                            }
                    }
                }
            }

            return ResultStatus.kOk;
        }

        public ResultStatus getRibbonItemByName(string ribbonName, ref RibbonItem ribbonItem)
        {
            if (ribbonName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            // An unknown name, or a stored value that is not a RibbonItem, sets ribbonItem to null
            // while still returning kOk, so callers must check the ref value rather than the
            // status.
            ribbonItem = mMap.getValue(ribbonName) as RibbonItem;
            
            return  (ResultStatus.kOk);
        }

        private ResultStatus collectItems(RibbonItem ribbonItem)
        {
            if (ribbonItem == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi) == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (ribbonItem.ItemType == RibbonItemType.PushButton)
            {
                PushButton pPushButton = ribbonItem as PushButton;
                if (pPushButton == null)
                {
        			return ResultStatus.kInvalidInput;
                }
                else
                {
                    mMap.add(pPushButton.ClassName, pPushButton);
                }
            }
            else if (ribbonItem.ItemType == RibbonItemType.PulldownButton || ribbonItem.ItemType == RibbonItemType.SplitButton)
            {
                // Split buttons also go through the PulldownButton cast, since in the Revit API
                // SplitButton derives from PulldownButton.
                PulldownButton pPulldownButton = ribbonItem as PulldownButton;

                if (pPulldownButton == null)
                {
                	return ResultStatus.kInvalidInput;
                }
                else
                {
                    mMap.add(pPulldownButton.Name, pPulldownButton);
                }

                IList<PushButton> tmpGetItems = pPulldownButton.GetItems();
                if (tmpGetItems == null)
                {
                	return ResultStatus.kInvalidInput;
                }

            	// The children are PushButtons, so each recursive call records them by ClassName;
            	// the status it returns is discarded.
            	foreach (RibbonItem childItem in tmpGetItems)
            	{
            		if (childItem != null) {
            			collectItems(childItem);
            		}
            	}
              }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Only the managed map is released, and only when called with disposing true from
        /// Dispose(); with false nothing happens.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] protected virtual void Dispose(bool disposing) {
            if (disposing) {
                mMap.Dispose();
            }
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
