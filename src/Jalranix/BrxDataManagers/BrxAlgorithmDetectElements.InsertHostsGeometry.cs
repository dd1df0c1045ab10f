/*
 * Fills the shared calculation context with cached records for curtain panels, windows, doors and
 * openings, and links each element to the element that hosts it. It reads four id arrays from the
 * context data and fails at once if the data, its calculation type or any array is null. Each
 * group is walked in reverse index order, and every element costs one makeStep2 call. A panel
 * record gets as inserts the elements its host references plus cornices that overlap it, and their
 * ids are appended to the caller's list. Windows, doors and openings are registered with a host
 * found directly or by bounding-box search.
 */
using System.Collections.Generic;

using Jalranix.BrxDiagnosis;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;

using Revit = Autodesk.Revit;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
	{
		/**
		\details    Finds the hosts of the curtain panels, windows, doors and openings and adds them to the calculation cache.
	 */
		protected ResultStatus getElementsGeometryAndAddToCache(List<ElementId> insertsList)
		{
			// Set to kOk here and overwritten only by getHostIfPanelContainer, so the returned
			// value is whatever the last such call produced, or kOk if it never ran.
			ResultStatus status = ResultStatus.kOk;
			// Reused across iterations; each is reset to null before every getElementHost lookup
			// so the null test after it concerns only the current element.
			Autodesk.Revit.DB.Element host = null, host2 = null;
			// Shared scratch variable: inside a panel iteration it is overwritten by opening and
			// cornice elements, and the next iteration reassigns it from the panel array.
			Element element = null;
			BrxElementIdArray hostedElementsByHost;

			BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getElementsGeometryAndAddToCache");

			// get elements geometry
			BrxBuildingBookCalculationContextData data = BrxBuildingBookManager.instance().CalculationContextData;
			// Nothing is cached when this early exit or any of the null-array exits below is
			// taken.
			if (data == null)
				return ResultStatus.kFail;
			if (data.CurrentCalculationType == null)
				return ResultStatus.kFail;

			BrxElementIdArray curtainPanelIds = data.CurtainPanelIds;
			BrxElementIdArray windowIds = data.WindowIds;
			BrxElementIdArray doorIds = data.DoorIds;
			BrxElementIdArray openingIds = data.OpeningIds;
			if (curtainPanelIds == null)
				return ResultStatus.kFail;
			if (windowIds == null)
				return ResultStatus.kFail;
			if (doorIds == null)
				return ResultStatus.kFail;
			if (openingIds == null)
				return ResultStatus.kFail;

			// cache curtain panels
			if (curtainPanelIds.Size > 0)
			{
				BrxLogManager.instance().WriteLine("" + curtainPanelIds.Size + " curtain panels");

				BrxElementIdArray curtainWalls = new BrxElementIdArray();
				// Collected once, before the panel loop, and then tested against every panel whose
				// host has referencing elements.
				BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Cornices, true, false, curtainWalls);
				Document document = BrxContext.currentContext().document();

				// makeStep2 runs before the null check, so null entries still advance the step
				// count.
				for (int i = curtainPanelIds.Size - 1; i >= 0; --i) {
					makeStep2();

					element = curtainPanelIds.getElementAt(i);
					if (element == null)
						continue;

					Autodesk.Revit.DB.Element hostedHost = null;
					// A panel with no host is still cached, but its HostId stays unset and it gets
					// no inserts, because the reference query below needs the host.
					BrxUtil.getElementHost(element, ref hostedHost);

					// cache curtain (wall) panel
					BrxCacheCurtainPanelData curtainPanelData = new BrxCacheCurtainPanelData();
					curtainPanelData.ElementId.setElement(element);
					if (hostedHost != null)
					  curtainPanelData.HostId.setElement(hostedHost);
					curtainPanelData.getBody();
					data.addElementCacheData(curtainPanelData, BrxBuildingBookCalculationContextData.ECacheDataType.kElement);

					// get hosted openings
					List<ElementId> affectingOpeningIds = null;
					if (hostedHost != null)
						BrxCacheManager.instance().getElementReferences(hostedHost, ref affectingOpeningIds);

					if (affectingOpeningIds != null && affectingOpeningIds.Count > 0)
					{
						// If the panel has no box in mView, neither the reference loop nor the
						// cornice loop runs, so the panel keeps no inserts.
						BoundingBoxXYZ panelBoundingBox = element.get_BoundingBox(mView);
						if (panelBoundingBox != null)
						{
							foreach (ElementId openingId in affectingOpeningIds) {
								element = document.GetElement(openingId);
								// Panels, mullions, windows and doors are never treated as panel
								// inserts, even when the host references them.
								if (element != null && !BrxUtil.isCurtainWallPanel(element) && !BrxUtil.isCurtainWallMullion(element) && !BrxUtil.isWindow(element) && !BrxUtil.isDoor(element))
								{
									// A genuine opening that is not a generic-model opening is
									// accepted without a box test. Any other element is dropped
									// only when it has a box that misses the panel box, so a
									// missing box still accepts it.
									if (!BrxUtil.isOpening(element) || BrxUtil.isGenericModelOpening(element)) {
										BoundingBoxXYZ hostingOpeningBoundingBox;
										hostingOpeningBoundingBox = element.get_BoundingBox(mView);
										if (hostingOpeningBoundingBox != null && !BrxGeometryUtils.boxesIntersectXYZ(panelBoundingBox, hostingOpeningBoundingBox))
											continue;
									}
									
									// cache curtain panel insert
									BrxCacheCurtainPanelInsertData curtainPanelInsertData = new BrxCacheCurtainPanelInsertData();
									curtainPanelInsertData.ElementId.setElement(element);
									curtainPanelData.Inserts.Add(curtainPanelInsertData);
									// insertsList is not deduplicated: an element referenced by a
									// host shared by several panels is appended once per panel.
									insertsList.Add(openingId);
								}
							}
							// search for nested families
							for (int j = curtainWalls.Size - 1; j >= 0; j--) {
								element = curtainWalls.getElementAt(j);
								if (element != null) {
									// skip elements we don't process
									BrxSolid candidateBody = BrxBodyManager.instance().getSolidRef(element);
									if (BrxSolid.isValid(candidateBody) == true) {
										BrxBoundingBoxXYZ candidateBoundingBox = candidateBody.BoundingBox;
										if (candidateBoundingBox == null || BrxGeometryUtils.boxesIntersectXYZ(panelBoundingBox, candidateBoundingBox)) {
											// cache curtain panel insert
											BrxCacheCurtainPanelInsertData curtainPanelInsertData = new BrxCacheCurtainPanelInsertData();
											curtainPanelInsertData.ElementId.setElement(element);
											curtainPanelData.Inserts.Add(curtainPanelInsertData);
											insertsList.Add(element.Id);
										}
									}
								}
							}
						}
					}
				}
			}

			// windows
			if (windowIds.Size > 0)
			{
				BrxLogManager.instance().WriteLine("" + windowIds.Size + " windows");

				for (int i = windowIds.Size - 1; i >= 0; i--) {
					makeStep2();

					element = windowIds.getElementAt(i);
					if (element == null)
						continue;

					host = null;
					BrxUtil.getElementHost(element, ref host);

					// Fallback host search: the first HostObject among elements whose boxes
					// intersect the window box (tolerance 0.001) becomes the host. The collector's
					// order decides between, for example, an overlapping wall and floor.
					if (host == null)
					{
						// open a shell to see if we can find one we can check against
						BoundingBoxXYZ elementBoundingBox = element.get_BoundingBox(mView);
						if (elementBoundingBox == null)
							continue;

						Outline myOutLn = new Outline(elementBoundingBox.Min, elementBoundingBox.Max);

						BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter (myOutLn, 0.001);

						foreach (var item in new Revit.DB.FilteredElementCollector (BrxContext.currentContext().document()).WherePasses (filter).ToElements ()) {
							if (item is Revit.DB.HostObject) {
								host = (HostObject) item;
								break;
							}
						}

						if (host == null)
							continue;
					}

					// In a curtain-wall host, a window that is not a FamilyInstance is skipped, as
					// is one that has neither materials nor a box in mView.
					if (BrxUtil.isElementCurtainWall(host))
					{
						Revit.DB.FamilyInstance window = element as Revit.DB.FamilyInstance;
						if (window == null)
							continue;
						ICollection<ElementId> materialIds = window.GetMaterialIds(false);
						if ((materialIds == null || materialIds.Count == 0) && window.get_BoundingBox(mView) == null)
							continue;
					}

					// The host joins WDOHosts before the cache record is fetched. The window is
					// attached to the host record only when both lookups return non-null.
					data.WDOHosts.add(host);
					BrxCacheWDOWindowDoorOpeningData cacheData = data.getWDOWindowDoorOpeningCacheData (element, host);
					if (cacheData != null)
					{
						BrxCacheWDOHostData wdoHostCacheData = data.getWDOHostCacheData (host);
						if (wdoHostCacheData != null)
						{
							wdoHostCacheData.addHostedElement (element);
						}
					}

				}
			}

			// doors
			if (doorIds.Size > 0)
			{
				BrxLogManager.instance().WriteLine("" + doorIds.Size + " doors");

				// Same steps as the window loop, using host2 as the host variable.
				for (int i = doorIds.Size - 1; i >= 0; i--) {
					makeStep2();

					element = doorIds.getElementAt(i);
					if (element == null)
						continue;

					host2 = null;
					BrxUtil.getElementHost(element, ref host2);

					// With no direct host, the same bounding-box search as for windows picks the
					// first intersecting HostObject, and the door is skipped if none is found.
					if (host2 == null)
					{
						// open a shell to see if we can find one we can check against
						BoundingBoxXYZ elementBoundingBox = element.get_BoundingBox(mView);
						if (elementBoundingBox == null)
							continue;

						Outline myOutLn = new Outline(elementBoundingBox.Min, elementBoundingBox.Max);

						BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter (myOutLn, 0.001);

						foreach (var item in new Revit.DB.FilteredElementCollector (BrxContext.currentContext().document()).WherePasses (filter).ToElements ()) {
							if (item is Revit.DB.HostObject) {
								host2 = (HostObject) item;
								break;
							}
						}

						if (host2 == null)
							continue;
					}

					if (BrxUtil.isElementCurtainWall(host2))
					{
						Revit.DB.FamilyInstance door = element as Revit.DB.FamilyInstance;
						if (door == null)
							continue;
						ICollection<ElementId> materialIds = door.GetMaterialIds(false);
						if ((materialIds == null || materialIds.Count == 0) && door.get_BoundingBox(mView) == null)
							continue;
					}

					data.WDOHosts.add(host2);
					BrxCacheWDOWindowDoorOpeningData cacheData = data.getWDOWindowDoorOpeningCacheData (element, host2);
					if (cacheData != null)
					{
						BrxCacheWDOHostData wdoHostCacheData = data.getWDOHostCacheData (host2);
						if (wdoHostCacheData != null)
						{
							wdoHostCacheData.addHostedElement (element);
						}
					}

				}
			}

			// openings
			if (openingIds.Size > 0)
			{
				BrxLogManager.instance().WriteLine("" + openingIds.Size + " openings");

				// cache all hosts, then we can iterate this only
				FilteredElementCollector openingHostsCollector = new FilteredElementCollector(BrxContext.currentContext().document());
				openingHostsCollector.WhereElementIsNotElementType();

				List<ElementFilter> filters = new List<ElementFilter> ();
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_Roofs));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_Floors));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_Ceilings));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_StructuralFoundation));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_StructConnections));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_CurtainWallPanels));
				filters.Add (new ElementCategoryFilter (BuiltInCategory.OST_Walls));
				LogicalOrFilter qCategoryFilter = new LogicalOrFilter (filters);

				openingHostsCollector.WherePasses (qCategoryFilter);

				ICollection<ElementId> t_openingHostsIds = openingHostsCollector.ToElementIds ();

				// Both caches are disposed when the opening loop finishes.
				using (BrxHostObjectCache openingHostsCache = new BrxHostObjectCache())
				using (BrxHostObjectCache iterationOpeningHostsCache = new BrxHostObjectCache()) {
					openingHostsCache.init();
					iterationOpeningHostsCache.init(t_openingHostsIds);

					for (int i = openingIds.Size - 1; i >= 0; i--) {
						makeStep2();

						Element opening = openingIds.getElementAt(i);
						if (opening == null)
							continue;

						host = null;
						BrxUtil.getElementHost(opening, ref host);

						bool isShaftOpening = BrxUtil.isShaftOpening(opening);
						//skip shaft opening set risk of crash
						if (isShaftOpening == false && host != null)
						{
							hostedElementsByHost = new BrxElementIdArray ();

							// shaft is a subbuildingid
							if (BrxUtil.isGenericModelOpening (opening) && BrxUtil.isWall(host) == false && BrxUtil.isColumnOrStructuralColumn(host) == false 
								&& BrxUtil.isFloor(host) == false && BrxUtil.isStructuralFoundation(host) == false && BrxUtil.isRoof(host) == false 
								&& BrxUtil.isCeiling(host) == false && BrxUtil.isElementBeam(host) == false && BrxUtil.isElementBrace(host) == false
								&& BrxUtil.isElementCurtainWall(host) == false && BrxUtil.isCurtainWallPanel(host) == false) {
								//Skip this opening 
							} else {
								// For curtain-wall or glazing-roof hosts, getHostIfPanelContainer
								// fills the array with the real host elements, and its result
								// replaces status.
								if (BrxUtil.isElementCurtainWall(host) == true || BrxUtil.isElementGlazingRoof(host) == true) {
									// panel container
									status = getHostIfPanelContainer (opening, host, ref hostedElementsByHost);
								} else {
									hostedElementsByHost.add (host);
								}

								// The size is read once, before the loop, so every element in the
								// array is registered under the same opening.
								int nbHostedElementsByHostSize = hostedElementsByHost.Size;
								int currentHostedElementsByHost = 0;
								while (currentHostedElementsByHost < nbHostedElementsByHostSize) {
									Element hostedElementByHost = hostedElementsByHost.getElementAt(currentHostedElementsByHost);
									if (hostedElementByHost != null) {
										data.WDOHosts.add(hostedElementByHost);
										BrxCacheWDOWindowDoorOpeningData cacheData = data.getWDOWindowDoorOpeningCacheData(opening, hostedElementByHost);
										if (cacheData != null)
										{
											BrxCacheWDOHostData wdoHostCacheData = data.getWDOHostCacheData(hostedElementByHost);
											if (wdoHostCacheData != null)
											  	wdoHostCacheData.addHostedElement(opening);
										}
									}
									currentHostedElementsByHost++;
								}
							}
						}
						else
						{
							// Without a valid solid, the opening's view box is tested against
							// openingHostsCache entries in order. The first intersecting entry
							// wins; if none intersects, host keeps the value getElementHost gave
							// it.
							BrxSolid bodyData = BrxBodyManager.instance().getSolidRef(opening);
							if(BrxSolid.isValid(bodyData) == false )
							{			
								BrxBoundingBoxXYZ openingBoundingBox = new BrxBoundingBoxXYZ();
								using (openingBoundingBox) {
									openingBoundingBox.add(opening.get_BoundingBox (mView));
									int j = 0;
									int tColHostObjectIdSize = openingHostsCache.mHostObjectIds.Size;

									while (j < tColHostObjectIdSize) {
										Revit.DB.HostObject o = openingHostsCache.getHostObject(j);

										BrxBoundingBoxXYZ candidateBoundingBox = openingHostsCache.getHostBox(j, o, mView);

										if (openingBoundingBox.intersect(candidateBoundingBox) == true) {
											host = o;
											break;
										}

										j++;
									}

									// we might get a shell if there was an intersection
									if (isShaftOpening == true)
									{
										if(Module1.CheckIfShaftOpeningHostNeedsIgnored(host, data) == true)
											continue;
									}

									data.WDOHosts.add(host);
									BrxCacheWDOWindowDoorOpeningData cacheData = data.getWDOWindowDoorOpeningCacheData(opening, host);
									if (cacheData != null)
									{
										BrxCacheWDOHostData wdoHostCacheData = data.getWDOHostCacheData(host);
										if (wdoHostCacheData != null)
											wdoHostCacheData.addHostedElement(opening);
									}
								}
							}
							else
							{
								// With a valid solid, every host in the iteration cache is tested,
								// so one opening can join several hosts. A shaft whose body box
								// overlaps two floors and a wall is registered with each of them
								// that is not a glazing roof and is not flagged by the shaft
								// check.
								BrxBoundingBoxXYZ openingBoundingBox = bodyData.BoundingBox;
								if (openingBoundingBox != null) {
									int j = 0;
									int tColHostObjectIdSize = iterationOpeningHostsCache.mHostObjectIds.Size;

									while (j < tColHostObjectIdSize) {
										Element hostElement = iterationOpeningHostsCache.getElement(j);
										BrxBoundingBoxXYZ candidateBoundingBox = iterationOpeningHostsCache.getHostBox(j, hostElement, mView);

										// The shaft-ignore check is applied here even to non-shaft
										// openings that only lacked a direct host.
										if (openingBoundingBox.intersect(candidateBoundingBox) == true && BrxUtil.isElementGlazingRoof(hostElement) == false) {
											// we might get a shell if there was an intersection

											if(Module1.CheckIfShaftOpeningHostNeedsIgnored(hostElement, data) == false) {
												if (hostElement != null) {
													data.WDOHosts.add(hostElement);

													BrxCacheWDOWindowDoorOpeningData cacheData = data.getWDOWindowDoorOpeningCacheData(opening, hostElement);
													if (cacheData != null)
													{
														BrxCacheWDOHostData wdoHostCacheData = data.getWDOHostCacheData(hostElement);
														if (wdoHostCacheData != null)
															wdoHostCacheData.addHostedElement(opening);
													}
												}
											}
										}

										j++;
									}
								}
							}
						}
					}
				}
			}

			BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getElementsGeometryAndAddToCache done");

			// Mirrors status: kOk unless the last getHostIfPanelContainer call returned something
			// else.
			return status;
		}
	}

}
