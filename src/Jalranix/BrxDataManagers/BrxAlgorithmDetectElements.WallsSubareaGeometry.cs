using Jalranix.BrxApplication;
using Jalranix.BrxData;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
	public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
	{
		/// <summary>
		/// Computes, per wall, one solid per insert (window, door, opening, wall replacement and
		/// similar) and stores it on the wall's cache data. Walls already marked Computed are
		/// skipped. Returns kIOError on a null list; otherwise the status of the last step that set
		/// one, so a late failure can hide an earlier success or the reverse.
		/// </summary>
		protected ResultStatus getWallsSubareaGeometry(List<ElementId> wallList, [MarshalAs(UnmanagedType.U1)] bool bStartProgressBar2GetSubareaGeometry)
		{
		BrxSolid brxSolid;
		BrxElementsInSameOpeningData brxElementsInSameOpeningData;
		ResultStatus resultStatus;
		FamilyInstance familyInstance;
		DB.Element element;
		DB.Element element2;
		BrxSolid brxSolid2;
		BrxElementsInSameOpeningData brxElementsInSameOpeningData3;
		BrxSolid brxSolid3;
		DB.Element element3;
		FamilyInstance familyInstance2;
		BrxElementsInSameOpeningData brxElementsInSameOpeningData4;
		DB.Document document;
		// Reused as the out list of getElementReferences; reset to null before each call so a wall
		// with no references never sees the previous wall's list.
		List<DB.ElementId> list = null;
		if(wallList == null)
		{
			return ResultStatus.kError;
		}
		BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsSubareaGeometry");
		resultStatus = ResultStatus.kOk;
		document = BrxContext.currentContext().document();
		BrxBuildingBookCalculationContextData calculationContextData = BrxBuildingBookManager.instance().CalculationContextData;
		BrxCacheManager brxCacheManager = BrxCacheManager.instance();
		if(bStartProgressBar2GetSubareaGeometry)
		{
			base.resetProgressBar2(wallList.Count, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometry));
		}
		// brxArray collects one BrxElementsInSameOpeningData per opening body that more than one
		// insert claimed. It outlives the first wall loop because the sub-transaction pass and the
		// reveal pass both read it.
		using(BrxArray brxArray = new BrxArray())
		{
			BrxLogManager.instance().WriteLine("iterate walls and get subareas geometry");
			foreach(DB.ElementId elementId in wallList)
			{
				DB.Element byId = BrxElementId.getElement(elementId, document);
				if(byId != null)
				{
					BrxCacheWallData elementCacheData = calculationContextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
					if(elementCacheData != null && !elementCacheData.Computed)
					{
						BrxArray brxArray3 = new BrxArray(false, false, 0);
						BrxArray brxArray2 = new BrxArray(false, false, 0);
						// The wall without subtractions minus the wall as built leaves exactly the
						// material the inserts cut away, i.e. the opening bodies.
						BrxSolid brxSolid4 = elementCacheData.SolidWithoutSubtractions.boolOper(elementCacheData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
						// Equal volumes mean the subtraction removed nothing, so the wall carries
						// no visible opening geometry. Bodies are then produced by removing
						// fillings one at a time instead. Curtain walls are excluded from that
						// path.
						if(brxSolid4 != null && BrxUtilDb.compare(elementCacheData.SolidWithoutSubtractions.Volume, brxSolid4.Volume) == CompareStatus.kEquals && !BrxUtil.isElementCurtainWall(byId))
						{
							this.getWallOpeningBodies_RemoveAllFillingsButOneAtATime(byId, brxSolid4);
						}
						// Volume taken by crossing walls is not an opening, so it is cut off. A
						// failed subtraction keeps the previous body rather than dropping it.
						foreach(BrxCacheCuttingWallData brxCacheCuttingWallData in elementCacheData.IntersectingWalls)
						{
							BrxSolid brxSolid5 = brxSolid4.boolOper(brxCacheCuttingWallData.Solid, BrxBoolOperType.kBoolOperSubtract);
							if(BrxSolid.isValid(brxSolid5))
							{
								brxSolid4.setSolid(brxSolid5.getSolid());
							}
						}
						if(BrxSolid.isValid(brxSolid4))
						{
							// Each disconnected piece becomes its own candidate body;
							// findBodyForElement later returns the indices of the pieces belonging
							// to an insert.
							brxSolid4.splitInDistinctBodyArray(brxArray3);
							if(brxSolid4 != null)
							{
								brxSolid4.Dispose();
							}
						}
						// brxArray2 is created empty and never filled here, so in practice only
						// brxArray3 pieces reach the matching code.
						if(brxArray3.size() != 0 || brxArray2.size() != 0)
						{
							list = null;
							brxCacheManager.getElementReferences(byId, ref list);
							if(list != null)
							{
								int num2 = brxArray3.size();
								int num3 = brxArray2.size();
								// One slot per piece records which insert claimed it first. A
								// second claimant turns that piece into a shared-opening record.
								// Slots for brxArray2 pieces are offset by the brxArray3 count.
								DB.ElementId[] array = new DB.ElementId[num3 + num2];
								foreach(DB.ElementId key in list)
								{
									element = BrxElementId.getElement(key, document);
									if(element != null)
									{
										List<int> list2 = null;
										if(!BrxUtil.isSweep(element))
										{
											resultStatus = this.findBodyForElement(ref brxArray3, element, byId, elementCacheData, ref list2, null);
											// kOk is the status on which list2 is used
											// below; the piece indices it filled are merged into
											// this insert's body.
											if(resultStatus == ResultStatus.kOk)
											{
												bool isWall = BrxUtil.isWallReplacementOfDemolishedFilling(element);
												BrxSolid brxSolid6 = null;

												foreach(int num4 in list2)
												{
													int slot;
													int slotCount;
													if(!BrxUtil.isReveal(element) && !BrxUtil.isSweep(element))
													{
														brxSolid2 = (brxArray3.getAt(num4) as BrxSolid);
														slot = num4;
														slotCount = num2;
													}
													else
													{
														brxSolid2 = (brxArray2.getAt(num4) as BrxSolid);
														slot = num4 + num2;
														slotCount = num3 + num2;
													}
													if(BrxSolid.isValid(brxSolid2))
													{
														if(slot < slotCount)
														{
															// A wall that replaces a demolished filling never
															// starts a shared-opening record; it just takes the
															// slot again.
															if(array.GetValue(slot) != null && !isWall)
															{
																if(BrxUtil.isReveal(element) || BrxUtil.isSweep(element))
																{
																	continue;
																}
																brxElementsInSameOpeningData = new BrxElementsInSameOpeningData();
																brxElementsInSameOpeningData.HostElementId.setElement(byId);
																brxElementsInSameOpeningData.SharedSolid.setSolid(BrxSolid.copySolid(brxSolid2));
																int index = -1;
																// find compares records, so several walls or inserts
																// claiming the same piece collapse into one record.
																// The temporary record is then disposed and the key
																// is appended to the existing one.
																if(brxArray.find(brxElementsInSameOpeningData, ref index))
																{
																	if(brxElementsInSameOpeningData != null)
																	{
																		((IDisposable)brxElementsInSameOpeningData).Dispose();
																	}
																	brxElementsInSameOpeningData3 = (brxArray.getAt(index) as BrxElementsInSameOpeningData);
																	if(brxElementsInSameOpeningData3 != null)
																	{
																		brxElementsInSameOpeningData3.SharingElements.Add(key);
																	}
																}
																else
																{
																	// A new record starts with the first claimant read
																	// from the slot, then the current element, so
																	// SharingElements keeps claim order.
																	DB.ElementId elementId2 = array.GetValue(slot) as DB.ElementId;
																	if(elementId2 != null)
																	{
																		brxElementsInSameOpeningData.SharingElements.Add(elementId2);
																	}
																	brxElementsInSameOpeningData.SharingElements.Add(key);
																	brxArray.add(brxElementsInSameOpeningData);
																}
															}
															else
															{
																array.SetValue(key, slot);
															}
														}
														if(!BrxSolid.isValid(brxSolid6))
														{
															brxSolid6 = new BrxSolid(BrxSolid.copySolid(brxSolid2));
														}
														else
														{
															// Several pieces of one insert are unioned into one
															// body; a failed union leaves the body as it was.
															brxSolid3 = brxSolid6.boolOper(brxSolid2, BrxBoolOperType.kBoolOperUnite);
															if(BrxSolid.isValid(brxSolid3))
															{
																brxSolid6.setSolid(brxSolid3.getSolid());
															}
														}
													}
												}

												if (brxSolid6 != null)
												{
													int count = elementCacheData.IntersectingElements.Size;
													for (int k = 0; k < count; k++)
													{
														element3 = elementCacheData.IntersectingElements.getElementAt(k);
														if (element3 != null)
														{
															BrxSolidConst solidConst = BrxBodyManager.instance().getSolidConst(element3, 0);
															// Elements crossing the wall are carved out of the
															// insert body; the bounding-box test avoids a
															// boolean for elements that cannot touch it.
															if (BrxSolidConst.isValid(solidConst) && brxSolid6.BoundingBox.intersect(solidConst.BoundingBox))
															{
																solidConst.boolOperModifyingParameterSolid(brxSolid6, BrxBoolOperType.kBoolOperSubtract);
															}
														}
													}

													var ccwd = new BrxCacheInsertData();
													ccwd.ElementId.setElement(key);
													ccwd.setSolid(brxSolid6);
													elementCacheData.addInsertCacheData(ccwd);
													resultStatus = ResultStatus.kOk;
												}
											}
										}
									}
								}
								this.makeStep2();
							}
						}
					}
				}
			}
			if(bStartProgressBar2GetSubareaGeometry)
			{
				base.completeProgressBar2();
			}
			BrxLogManager.instance().WriteLine("get correct bodies for inserts that share same opening");
			if(brxArray.size() > 0)
			{
				int num6 = 0;
				var size6 = brxArray.size();
				for(int i = 0; i < size6; i++)
				{
					BrxElementsInSameOpeningData brxElementsInSameOpeningData5 = brxArray.getAt(i) as BrxElementsInSameOpeningData;
					if (brxElementsInSameOpeningData5 != null)
					{
						num6 = Math.Max(num6, brxElementsInSameOpeningData5.SharingElements.Count);
						var   i14
							= brxElementsInSameOpeningData5.SharingElements.Count;
						for(int j = 0; j < i14; j++)
						{
							DB.ElementId elementId3 = brxElementsInSameOpeningData5.SharingElements[j];
							if(!(elementId3 == null))
							{
								DB.Element byId2 = BrxElementId.getElement(elementId3, document);
								// Wall-like sharers are moved to index 0 and the record is flagged
								// SpecialCase, so the wall is the first element deleted in the
								// rounds below.
								if(byId2 != null && (BrxUtil.isElementCurtainWall(byId2) || BrxUtil.isWall(byId2) || BrxUtil.isElementStackedWall(byId2)))
								{
									if(j > 0)
									{
										brxElementsInSameOpeningData5.SharingElements.RemoveAt(j);
										brxElementsInSameOpeningData5.SharingElements.Insert(0, elementId3);
									}
									brxElementsInSameOpeningData5.SpecialCase = true;
								}
							}
						}
					}
				}
				// num6 is the longest sharer list. Round n deletes the n-th sharer of every record
				// at once, so num6 rounds visit every sharer.
				if(num6 != 0)
				{
					base.resetProgressBar2(num6, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometrySpecial));
					for(int num8 = 0; num8 < num6; num8++)
					{
						// Each round runs in a sub-transaction that is always rolled back in
						// finally. Deletions are only used to read geometry and never persist,
						// even after an exception.
						using(BrxSubTransaction brxSubTransaction = new BrxSubTransaction())
						{
							try
							{
								try
								{
									BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsWalls - Start sub transaction");
									resultStatus = brxSubTransaction.start();
									using(BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
									{
										var   i10
											= brxArray.size();
										for(int k = 0; k < i10; k++)
										{
											BrxElementsInSameOpeningData brxElementsInSameOpeningData6 = brxArray.getAt(k) as BrxElementsInSameOpeningData;
											// Records with HasCommonElements are left out of the
											// deletion set but are still evaluated against the
											// regenerated geometry below.
											if(brxElementsInSameOpeningData6 != null && !brxElementsInSameOpeningData6.HasCommonElements && num8 < brxElementsInSameOpeningData6.SharingElements.Count)
											{
												DB.ElementId elementId4 = brxElementsInSameOpeningData6.SharingElements[num8];
												if(!(elementId4 == null))
												{
													brxElementIdArray.add(elementId4);
												}
											}
										}
										BrxUtil.deleteElements(brxElementIdArray);
										// Regeneration is needed so the host's solid reflects the
										// deleted elements before it is read.
										BrxUtil.documentRegenerate(null);
										// Caches, per host, the solid 'host after deletion minus
										// cached wall solid' so several records on the same host
										// share one boolean per round.
										Dictionary<DB.ElementId, BrxSolid> dictionary = new Dictionary<DB.ElementId, BrxSolid>();
										int count = brxArray.size();
										for(int l = 0; l < count; l++)
										{
											brxElementsInSameOpeningData = brxArray.getAt(l) as BrxElementsInSameOpeningData;
											if(brxElementsInSameOpeningData != null && num8 < brxElementsInSameOpeningData.SharingElements.Count)
											{
												DB.ElementId elementId5 = brxElementsInSameOpeningData.SharingElements[num8];
												if(!(elementId5 == null))
												{
													element2 = brxElementsInSameOpeningData.HostElementId.getElement();
													if(element2 != null)
													{
														brxSolid = null;
														BrxCacheWallData brxCacheWallData3 = calculationContextData.getElementCacheData(element2.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
														if(brxCacheWallData3 != null)
														{
															// A cached host still needs its body stored for
															// SpecialCase records; each record keeps its own
															// history of host bodies per round.
															if(dictionary.ContainsKey(element2.Id))
															{
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	BrxSolid brxSolid7 = new BrxSolid();
																	brxSolid7.getSolid(element2);
																	if(!BrxSolid.isValid(brxSolid7))
																	{
																		continue;
																	}
																	brxElementsInSameOpeningData.AddHostetBodyAt(brxSolid7, num8);
																}
																brxSolid = dictionary[element2.Id].clone();
															}
															else
															{
																BrxSolid brxSolid8 = new BrxSolid();
																brxSolid8.getSolid(element2);
																if(!BrxSolid.isValid(brxSolid8))
																{
																	continue;
																}
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	resultStatus = brxElementsInSameOpeningData.AddHostetBodyAt(brxSolid8, num8);
																}
																// What reappears after deletion is the volume the
																// deleted sharer occupied. If subtracting the full
																// solid fails, the base configuration is subtracted
																// instead.
																brxSolid = brxSolid8.boolOper(brxCacheWallData3.Solid, BrxBoolOperType.kBoolOperSubtract);
																if(!BrxSolid.isValid(brxSolid))
																{
																	brxSolid = brxSolid8.boolOper(brxCacheWallData3.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
																}
																dictionary.Add(element2.Id, brxSolid.clone());
															}
															if(!BrxSolid.isValid(brxSolid) && !brxElementsInSameOpeningData.SpecialCase)
															{
																brxCacheWallData3.removeInsertCacheData(elementId5);
															}
															else
															{
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	if(!BrxSolid.isValid(brxSolid))
																	{
																		brxCacheWallData3.removeInsertCacheData(elementId5);
																		continue;
																	}
																	// For SpecialCase, host bodies from earlier rounds
																	// are subtracted so volume already given to earlier
																	// sharers, starting with the wall at index 0, is not
																	// counted again.
																	for(int m = 0; m < num8; m++)
																	{
																		if(BrxSolid.isValid(brxElementsInSameOpeningData.HostBodiesWithoutAnElement[m]))
																		{
																			brxSolid.boolOper2(brxElementsInSameOpeningData.HostBodiesWithoutAnElement[m], BrxBoolOperType.kBoolOperSubtract);
																			if(!BrxSolid.isValid(brxSolid))
																			{
																				break;
																			}
																		}
																	}
																}
																if(!BrxSolid.isValid(brxSolid))
																{
																	brxCacheWallData3.removeInsertCacheData(elementId5);
																}
																else
																{
																	// The result is clipped to the shared piece so only
																	// this opening's volume is kept. An empty result
																	// drops the insert body entirely.
																	resultStatus = brxSolid.boolOper2(brxElementsInSameOpeningData.SharedSolid, BrxBoolOperType.kBoolOperIntersect);
																	if(!BrxSolid.isValid(brxSolid))
																	{
																		brxCacheWallData3.removeInsertCacheData(elementId5);
																	}
																	else
																	{
																		var cid = brxCacheWallData3.getInsertCacheData(elementId5);
																		if (cid == null)
																			continue;

																		cid.setSolid(brxSolid);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
								catch(Exception value)
								{
									BrxUtil.dbgMessage(value.ToString());
								}
							}
							finally
							{
								BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElementsWalls - Roll back sub transaction");
								resultStatus = brxSubTransaction.rollBack();
							}
							this.makeStep2();
						}
					}
				}
				base.completeProgressBar2();
			}
			BrxLogManager.instance().WriteLine("get insert reveal bodies");
			foreach(DB.ElementId elementId7 in wallList)
			{
				DB.Element byId3 = BrxElementId.getElement(elementId7, document);
				if(byId3 != null)
				{
					BrxCacheWallData brxCacheWallData5 = calculationContextData.getElementCacheData(elementId7, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
					if(brxCacheWallData5 != null && !brxCacheWallData5.Computed)
					{
						list = null;
						brxCacheManager.getElementReferences(byId3, ref list);
						if(list != null)
						{
							foreach(DB.ElementId elementId8 in list)
							{
								DB.Element byId4 = BrxElementId.getElement(elementId8, document);
								if(byId4 != null)
								{
									familyInstance2 = (byId4 as FamilyInstance);
									// Only these insert kinds get reveal bodies: windows, doors,
									// openings, embedded curtain walls, and family instances that
									// are in-place, walls, columns or floors.
									if(BrxUtil.isWindow(byId4) || BrxUtil.isDoor(byId4) || BrxUtil.isOpening(byId4) || BrxUtil.isElementEmbededCurtainWall(byId4) || (familyInstance2 != null && ((familyInstance2.Symbol != null && familyInstance2.Symbol.Family != null && familyInstance2.Symbol.Family.IsInPlace) || BrxUtil.isWall(byId4) || BrxUtil.isColumnOrStructuralColumn(byId4) || BrxUtil.isFloor(byId4))))
									{
										BrxCacheInsertData insertCacheData = brxCacheWallData5.getInsertCacheData(elementId8);
										if(insertCacheData != null)
										{
											BrxSolid brxSolid11 = null;
											int integerValue = elementId8.IntegerValue;
											brxElementsInSameOpeningData4 = null;
											int size = brxArray.size();
											// Finds the shared-opening record on this wall that
											// lists the insert; the loop stops at the first match.
											for(int num10 = 0; num10 < size && brxElementsInSameOpeningData4 == null; num10++)
											{
												BrxElementsInSameOpeningData candidate = brxArray.getAt(num10) as BrxElementsInSameOpeningData;
												if(candidate != null && candidate.HostElementId.ElementId.IntegerValue == byId3.Id.IntegerValue)
												{
													foreach(DB.ElementId sharingId in candidate.SharingElements)
													{
														if(integerValue == sharingId.IntegerValue)
														{
															brxElementsInSameOpeningData4 = candidate;
															break;
														}
													}
												}
											}
											if(brxElementsInSameOpeningData4 != null)
											{
												bool sharedWithOtherFilling = false;
												// An opening that shares with a real filling keeps
												// its own body; merging the shared volume into it
												// would double count the filling.
												if(BrxUtil.isOpening(byId4))
												{
													foreach(DB.ElementId elementId9 in brxElementsInSameOpeningData4.SharingElements)
													{
														if(integerValue != elementId9.IntegerValue && !BrxUtil.isOpening(BrxElementId.getElement(elementId9, document)))
														{
															sharedWithOtherFilling = true;
															break;
														}
													}
												}
												if(!sharedWithOtherFilling)
												{
													// The insert takes the whole shared piece, then the
													// bodies of the other sharers are subtracted. For
													// example, a 2 m³ shared piece minus a 0.5 m³ door
													// body leaves 1.5 m³.
													brxSolid11 = insertCacheData.Solid.boolOper(brxElementsInSameOpeningData4.SharedSolid, BrxBoolOperType.kBoolOperUnite);
													foreach(DB.ElementId elementId10 in brxElementsInSameOpeningData4.SharingElements)
													{
														if(integerValue != elementId10.IntegerValue)
														{
															BrxCacheInsertData brxCacheInsertData = brxCacheWallData5.getInsertCacheData(elementId10);
															if(brxCacheInsertData != null)
															{
																familyInstance = (BrxElementId.getElement(elementId10, document) as FamilyInstance);
																// If this insert is hosted elsewhere but a co-sharer
																// is hosted by this wall, the co-sharer owns the
																// opening here. The merge is abandoned and the
																// existing body kept.
																if(familyInstance2 != null && familyInstance2.Host != null && familyInstance != null && familyInstance.Host != null && familyInstance2.Host.Id.IntegerValue != byId3.Id.IntegerValue && familyInstance.Host.Id.IntegerValue == byId3.Id.IntegerValue)
																{
																	brxSolid11 = null;
																	break;
																}
																resultStatus = brxSolid11.boolOper2(brxCacheInsertData.Solid, BrxBoolOperType.kBoolOperSubtract);
															}
														}
													}
												}
											}
											if(brxSolid11 != null)
											{
												insertCacheData.setSolid(brxSolid11);
											}
											// Reveals are computed from the final insert body, so
											// the body must be settled before this call.
											this.getInsertRevealsBodies(insertCacheData, brxCacheWallData5);
										}
									}
								}
							}
						}
					}
				}
			}
			BrxLogManager.instance().WriteLine("BrxAlgorithmDetectElements::getWallsSubareaGeometry done");
		}
		return resultStatus;
		}
		/// <summary>
		/// The reveals of an insert of the wall: its opening body less the insert's own body,
		/// split at the insert's location by a plane facing along the wall's orientation; the part
		/// on the exterior side is the insert's exterior reveal, the rest its interior reveal. An
		/// insert that fills its opening has none.
		/// </summary>
		protected ResultStatus getInsertRevealsBodies(BrxCacheInsertData insertCacheData, BrxCacheWallData wallCacheData)
		{
			if(insertCacheData == null || wallCacheData == null || !BrxSolid.isValid(insertCacheData.Solid))
				return ResultStatus.kInvalidInput;
			DB.Wall wall = wallCacheData.Element as DB.Wall;
			DB.Element insert = insertCacheData.ElementId.getElement();
			DB.LocationPoint location = insert?.Location as DB.LocationPoint;
			if(wall == null || location == null)
				return ResultStatus.kInvalidInput;

			BrxSolid body = new BrxSolid(insertCacheData.Solid.getSolid());
			BrxSolid insertBody = BrxBodyManager.instance().getSolid(insert);
			if(BrxSolid.isValid(insertBody))
			{
				// An insert that fills its opening leaves no reveals.
				body = body.boolOper(insertBody, BrxBoolOperType.kBoolOperSubtract);
				if(!BrxSolid.isValid(body))
					return ResultStatus.kOk;
			}

			BrxSolid exterior = null;
			BrxSolid interior = null;
			ResultStatus status = body.slice(DB.Line.CreateBound(location.Point, location.Point + DB.XYZ.BasisZ), wall.Orientation, true, ref exterior, ref interior);
			if(status != ResultStatus.kOk)
				return status;
			insertCacheData.SolidExtReveal = BrxSolid.isValid(exterior) ? exterior : null;
			insertCacheData.SolidIntReveal = BrxSolid.isValid(interior) ? interior : null;
			return ResultStatus.kOk;
		}
    }
}
