/*
 * Computes, for each wall whose cache entry is not yet computed, the solid bodies of the inserts
 * in it, and then their reveal bodies. The wall's opening volume comes from its cached solids and
 * is split into separate pieces. Each piece goes to the inserts that findBodyForElement matches to
 * it, and a piece claimed by more than one insert becomes a shared-opening record. Those records
 * are resolved round by round inside rolled-back sub-transactions that delete sharers and read how
 * the host's regenerated geometry changes. A last pass merges shared pieces into insert bodies and
 * calls getInsertRevealsBodies.
 */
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
		/// Fills the BrxCacheWallData of the listed walls with BrxCacheInsertData bodies and
		/// reveals. It returns kError only for a null list. Otherwise it returns whichever status
		/// was assigned last, which can come from findBodyForElement, a sub-transaction rollback or
		/// a boolean operation, so a later kOk can hide an earlier failure. The flag governs only
		/// the first phase's progress bar; the shared-opening phase resets and completes it
		/// regardless.
		/// </summary>
		protected ResultStatus getWallsSubareaGeometry(List<ElementId> wallList, [MarshalAs(UnmanagedType.U1)] bool bStartProgressBar2GetSubareaGeometry)
		{
		BrxSolid brxSolid;
		BrxElementsInSameOpeningData brxElementsInSameOpeningData;
		ResultStatus resultStatus;
		FamilyInstance sharerInstance;
		DB.Element element;
		DB.Element hostElement;
		BrxSolid piece;
		BrxElementsInSameOpeningData existingRecord;
		BrxSolid united;
		DB.Element crossingElement;
		FamilyInstance insertInstance;
		BrxElementsInSameOpeningData sharedOpening;
		DB.Document document;
		// list is reused for every wall's references and is set back to null before each
		// getElementReferences call, because the result is judged by comparing it with null.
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
		// brxArray gathers the BrxElementsInSameOpeningData records of all walls, and the later
		// two phases read it, so it spans the whole method.
		using(BrxArray brxArray = new BrxArray())
		{
			BrxLogManager.instance().WriteLine("iterate walls and get subareas geometry");
			foreach(DB.ElementId elementId in wallList)
			{
				DB.Element byId = BrxElementId.getElement(elementId, document);
				if(byId != null)
				{
					BrxCacheWallData elementCacheData = calculationContextData.getElementCacheData(elementId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
					// Walls already marked Computed are skipped here and again in the reveal pass.
					if(elementCacheData != null && !elementCacheData.Computed)
					{
						BrxArray bodyPieces = new BrxArray(false, false, 0);
						BrxArray revealPieces = new BrxArray(false, false, 0);
						// The opening volume is the solid without subtractions minus the
						// base-configuration solid. For example, volumes of 3.0 and 2.6 leave
						// about 0.4 as opening bodies.
						BrxSolid openingBodies = elementCacheData.SolidWithoutSubtractions.boolOper(elementCacheData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
						// An unchanged volume means the base-configuration solid cut nothing from
						// the wall. For such a wall that is not a curtain wall, openingBodies is
						// handed to getWallOpeningBodies_RemoveAllFillingsButOneAtATime.
						if(openingBodies != null && BrxUtilDb.compare(elementCacheData.SolidWithoutSubtractions.Volume, openingBodies.Volume) == CompareStatus.kEquals && !BrxUtil.isElementCurtainWall(byId))
						{
							this.getWallOpeningBodies_RemoveAllFillingsButOneAtATime(byId, openingBodies);
						}
						// Volume taken by crossing walls is cut out so it does not count as
						// opening. A subtraction that yields an invalid solid leaves the previous
						// body in place.
						foreach(BrxCacheCuttingWallData brxCacheCuttingWallData in elementCacheData.IntersectingWalls)
						{
							BrxSolid withoutCrossingWall = openingBodies?.boolOper(brxCacheCuttingWallData.Solid, BrxBoolOperType.kBoolOperSubtract);
							if(BrxSolid.isValid(withoutCrossingWall))
							{
								openingBodies.setSolid(withoutCrossingWall.getSolid());
							}
						}
						if(BrxSolid.isValid(openingBodies))
						{
							// Each disconnected lump becomes one bodyPieces entry, and its index
							// is the piece index used by findBodyForElement and by the claim
							// slots.
							openingBodies.splitInDistinctBodyArray(bodyPieces);
							if(openingBodies != null)
							{
								openingBodies.Dispose();
							}
						}
						// revealPieces is created empty and never filled here, so in practice only
						// bodyPieces entries reach the matching code.
						if(bodyPieces.size() != 0 || revealPieces.size() != 0)
						{
							list = null;
							// A wall without references is skipped before makeStep2, so the
							// progress step advances only for walls that have references.
							brxCacheManager.getElementReferences(byId, ref list);
							if(list != null)
							{
								int pieceCount = bodyPieces.size();
								int revealPieceCount = revealPieces.size();
								// One slot per piece records which insert claimed it first. A
								// second claimant turns that piece into a shared-opening record.
								// Slots for revealPieces entries are offset by the bodyPieces count.
								DB.ElementId[] array = new DB.ElementId[revealPieceCount + pieceCount];
								foreach(DB.ElementId key in list)
								{
									element = BrxElementId.getElement(key, document);
									if(element != null)
									{
										List<int> pieceIndices = null;
										// Sweeps are skipped here, so the reveal branch below is
										// taken only for elements that isReveal accepts.
										if(!BrxUtil.isSweep(element))
										{
											resultStatus = this.findBodyForElement(ref bodyPieces, element, byId, elementCacheData, ref pieceIndices, null);
											// kOk is the status on which pieceIndices is used
											// below; the piece indices it filled are merged into
											// this insert's body.
											if(resultStatus == ResultStatus.kOk)
											{
												// For a wall replacing a demolished filling, an
												// already claimed slot is overwritten instead of
												// producing a shared record.
												bool isWall = BrxUtil.isWallReplacementOfDemolishedFilling(element);
												BrxSolid insertBody = null;

												foreach(int pieceIndex in pieceIndices)
												{
													int slot;
													int slotCount;
													if(!BrxUtil.isReveal(element) && !BrxUtil.isSweep(element))
													{
														piece = (bodyPieces.getAt(pieceIndex) as BrxSolid);
														slot = pieceIndex;
														slotCount = pieceCount;
													}
													else
													{
														piece = (revealPieces.getAt(pieceIndex) as BrxSolid);
														slot = pieceIndex + pieceCount;
														slotCount = revealPieceCount + pieceCount;
													}
													if(BrxSolid.isValid(piece))
													{
														// A slot outside the array records no claim, but the
														// piece still joins the insert body.
														if(slot < slotCount)
														{
															if(array.GetValue(slot) != null && !isWall)
															{
																if(BrxUtil.isReveal(element) || BrxUtil.isSweep(element))
																{
																	// A reveal whose piece is already claimed drops that
																	// piece entirely: it records no sharing and adds
																	// nothing to its body.
																	continue;
																}
																brxElementsInSameOpeningData = new BrxElementsInSameOpeningData();
																brxElementsInSameOpeningData.HostElementId.setElement(byId);
																brxElementsInSameOpeningData.SharedSolid.setSolid(BrxSolid.copySolid(piece));
																int index = -1;
																// If brxArray already holds a record that find
																// treats as equal, the new record is disposed and
																// only this claimant is appended. Otherwise the new
																// record lists the first claimant, then this one.
																// Example: door D claims piece 2 first and window W
																// second, giving [D, W]; a third claimant X gives
																// [D, W, X].
																if(brxArray.find(brxElementsInSameOpeningData, ref index))
																{
																	if(brxElementsInSameOpeningData != null)
																	{
																		((IDisposable)brxElementsInSameOpeningData).Dispose();
																	}
																	existingRecord = (brxArray.getAt(index) as BrxElementsInSameOpeningData);
																	if(existingRecord != null)
																	{
																		existingRecord.SharingElements.Add(key);
																	}
																}
																else
																{
																	DB.ElementId firstClaimant = array.GetValue(slot) as DB.ElementId;
																	if(firstClaimant != null)
																	{
																		brxElementsInSameOpeningData.SharingElements.Add(firstClaimant);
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
														// The second claimant still unites the shared piece
														// into its own body. The shared-opening phase later
														// replaces or removes the cache entries of the
														// record's sharers.
														if(!BrxSolid.isValid(insertBody))
														{
															insertBody = new BrxSolid(BrxSolid.copySolid(piece));
														}
														else
														{
															united = insertBody.boolOper(piece, BrxBoolOperType.kBoolOperUnite);
															if(BrxSolid.isValid(united))
															{
																insertBody.setSolid(united.getSolid());
															}
														}
													}
												}

												// An insert with no valid piece gets no cache entry.
												// Otherwise, every intersecting element whose
												// bounding box touches insertBody is subtracted
												// through boolOperModifyingParameterSolid. Its
												// return value is discarded and insertBody is stored
												// afterwards.
												if (insertBody != null)
												{
													int count = elementCacheData.IntersectingElements.Size;
													for (int k = 0; k < count; k++)
													{
														crossingElement = elementCacheData.IntersectingElements.getElementAt(k);
														if (crossingElement != null)
														{
															BrxSolidConst solidConst = BrxBodyManager.instance().getSolidConst(crossingElement, 0);
															if (BrxSolidConst.isValid(solidConst) && insertBody.BoundingBox.intersect(solidConst.BoundingBox))
															{
																solidConst.boolOperModifyingParameterSolid(insertBody, BrxBoolOperType.kBoolOperSubtract);
															}
														}
													}

													var ccwd = new BrxCacheInsertData();
													ccwd.ElementId.setElement(key);
													ccwd.setSolid(insertBody);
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
				// Sharers that are walls of any kind (curtain, basic or stacked) are moved to the
				// front of their record's list and mark the record SpecialCase, so they are
				// deleted in the earliest rounds. Moving the item at j to the front shifts only
				// the items before it, so the loop still visits each remaining item once.
				int maxSharers = 0;
				var recordCount = brxArray.size();
				for(int i = 0; i < recordCount; i++)
				{
					BrxElementsInSameOpeningData record = brxArray.getAt(i) as BrxElementsInSameOpeningData;
					if (record != null)
					{
						maxSharers = Math.Max(maxSharers, record.SharingElements.Count);
						var   sharerCount
							= record.SharingElements.Count;
						for(int j = 0; j < sharerCount; j++)
						{
							DB.ElementId sharerId = record.SharingElements[j];
							if(!(sharerId == null))
							{
								DB.Element sharer = BrxElementId.getElement(sharerId, document);
								if(sharer != null && (BrxUtil.isElementCurtainWall(sharer) || BrxUtil.isWall(sharer) || BrxUtil.isElementStackedWall(sharer)))
								{
									if(j > 0)
									{
										record.SharingElements.RemoveAt(j);
										record.SharingElements.Insert(0, sharerId);
									}
									record.SpecialCase = true;
								}
							}
						}
					}
				}
				// maxSharers is the longest sharer list. Round n deletes the n-th sharer of every record
				// at once, so maxSharers rounds visit every sharer.
				if(maxSharers != 0)
				{
					base.resetProgressBar2(maxSharers, BrxUiConvertBuildingBook.progressOperationString(EProgressOperations.kGetSubareaGeometrySpecial));
					for(int round = 0; round < maxSharers; round++)
					{
						// Each round runs in its own sub-transaction, and the finally block always
						// rolls it back, so the sharers deleted in one round are restored before
						// the next.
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
										var   roundRecordCount
											= brxArray.size();
										for(int k = 0; k < roundRecordCount; k++)
										{
											BrxElementsInSameOpeningData record = brxArray.getAt(k) as BrxElementsInSameOpeningData;
											// Records flagged HasCommonElements add no sharer to
											// the deletion set, but they are still evaluated below
											// against the regenerated geometry.
											if(record != null && !record.HasCommonElements && round < record.SharingElements.Count)
											{
												DB.ElementId sharerId = record.SharingElements[round];
												if(!(sharerId == null))
												{
													brxElementIdArray.add(sharerId);
												}
											}
										}
										// All of this round's sharers are deleted together, and
										// the document is regenerated before any host geometry is
										// read.
										BrxUtil.deleteElements(brxElementIdArray);
										BrxUtil.documentRegenerate(null);
										// dictionary caches, per host for this round, the host's
										// regenerated body minus its cached Solid, or minus
										// SolidBaseConfiguration if that result is invalid. Later
										// records on the same host start from a clone of this
										// result.
										Dictionary<DB.ElementId, BrxSolid> dictionary = new Dictionary<DB.ElementId, BrxSolid>();
										int count = brxArray.size();
										for(int l = 0; l < count; l++)
										{
											brxElementsInSameOpeningData = brxArray.getAt(l) as BrxElementsInSameOpeningData;
											if(brxElementsInSameOpeningData != null && round < brxElementsInSameOpeningData.SharingElements.Count)
											{
												DB.ElementId sharerId = brxElementsInSameOpeningData.SharingElements[round];
												if(!(sharerId == null))
												{
													hostElement = brxElementsInSameOpeningData.HostElementId.getElement();
													if(hostElement != null)
													{
														brxSolid = null;
														BrxCacheWallData hostCacheData = calculationContextData.getElementCacheData(hostElement.Id, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
														if(hostCacheData != null)
														{
															if(dictionary.ContainsKey(hostElement.Id))
															{
																// A SpecialCase record stores the host's body at
																// this round's index even when the cached difference
																// is reused, so later rounds can subtract it.
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	BrxSolid hostBody = new BrxSolid();
																	hostBody.getSolid(hostElement);
																	if(!BrxSolid.isValid(hostBody))
																	{
																		continue;
																	}
																	brxElementsInSameOpeningData.AddHostetBodyAt(hostBody, round);
																}
																brxSolid = dictionary[hostElement.Id].clone();
															}
															else
															{
																BrxSolid hostBody = new BrxSolid();
																hostBody.getSolid(hostElement);
																if(!BrxSolid.isValid(hostBody))
																{
																	continue;
																}
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	resultStatus = brxElementsInSameOpeningData.AddHostetBodyAt(hostBody, round);
																}
																brxSolid = hostBody.boolOper(hostCacheData.Solid, BrxBoolOperType.kBoolOperSubtract);
																if(!BrxSolid.isValid(brxSolid))
																{
																	brxSolid = hostBody.boolOper(hostCacheData.SolidBaseConfiguration, BrxBoolOperType.kBoolOperSubtract);
																}
																dictionary.Add(hostElement.Id, brxSolid.clone());
															}
															// Every failure path removes the sharer's insert
															// cache data, leaving that sharer with no body.
															if(!BrxSolid.isValid(brxSolid) && !brxElementsInSameOpeningData.SpecialCase)
															{
																hostCacheData.removeInsertCacheData(sharerId);
															}
															else
															{
																if(brxElementsInSameOpeningData.SpecialCase)
																{
																	if(!BrxSolid.isValid(brxSolid))
																	{
																		hostCacheData.removeInsertCacheData(sharerId);
																		continue;
																	}
																	// SpecialCase records first subtract the host bodies
																	// stored in earlier rounds. Example: in round 2, the
																	// bodies stored at rounds 0 and 1 are taken out. The
																	// first invalid result stops the loop, and the
																	// sharer is then removed.
																	for(int m = 0; m < round; m++)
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
																	hostCacheData.removeInsertCacheData(sharerId);
																}
																else
																{
																	// What is left is cut down to the record's shared
																	// piece, and the result replaces the sharer's insert
																	// body. A sharer without insert cache data is left
																	// alone.
																	resultStatus = brxSolid.boolOper2(brxElementsInSameOpeningData.SharedSolid, BrxBoolOperType.kBoolOperIntersect);
																	if(!BrxSolid.isValid(brxSolid))
																	{
																		hostCacheData.removeInsertCacheData(sharerId);
																	}
																	else
																	{
																		var cid = hostCacheData.getInsertCacheData(sharerId);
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
									// An exception ends the round's remaining work and is passed
									// to dbgMessage; the rollback in finally still runs.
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
			// Only windows, doors, openings, embedded curtain walls, and family instances that are
			// in-place or are walls, columns or floors have their body merged and their reveals
			// computed, and only if they have insert cache data.
			BrxLogManager.instance().WriteLine("get insert reveal bodies");
			foreach(DB.ElementId wallId in wallList)
			{
				DB.Element wall = BrxElementId.getElement(wallId, document);
				if(wall != null)
				{
					BrxCacheWallData wallCacheData = calculationContextData.getElementCacheData(wallId, BrxBuildingBookCalculationContextData.ECacheDataType.kElement) as BrxCacheWallData;
					if(wallCacheData != null && !wallCacheData.Computed)
					{
						list = null;
						brxCacheManager.getElementReferences(wall, ref list);
						if(list != null)
						{
							foreach(DB.ElementId insertId in list)
							{
								DB.Element insert = BrxElementId.getElement(insertId, document);
								if(insert != null)
								{
									insertInstance = (insert as FamilyInstance);
									if(BrxUtil.isWindow(insert) || BrxUtil.isDoor(insert) || BrxUtil.isOpening(insert) || BrxUtil.isElementEmbededCurtainWall(insert) || (insertInstance != null && ((insertInstance.Symbol != null && insertInstance.Symbol.Family != null && insertInstance.Symbol.Family.IsInPlace) || BrxUtil.isWall(insert) || BrxUtil.isColumnOrStructuralColumn(insert) || BrxUtil.isFloor(insert))))
									{
										BrxCacheInsertData insertCacheData = wallCacheData.getInsertCacheData(insertId);
										if(insertCacheData != null)
										{
											BrxSolid mergedBody = null;
											int integerValue = insertId.IntegerValue;
											sharedOpening = null;
											int size = brxArray.size();
											// The search stops at the first record for this wall
											// that lists the insert. Hosts and sharers are
											// compared by integer id.
											for(int recordIndex = 0; recordIndex < size && sharedOpening == null; recordIndex++)
											{
												BrxElementsInSameOpeningData candidate = brxArray.getAt(recordIndex) as BrxElementsInSameOpeningData;
												if(candidate != null && candidate.HostElementId.ElementId.IntegerValue == wall.Id.IntegerValue)
												{
													foreach(DB.ElementId sharingId in candidate.SharingElements)
													{
														if(integerValue == sharingId.IntegerValue)
														{
															sharedOpening = candidate;
															break;
														}
													}
												}
											}
											if(sharedOpening != null)
											{
												bool sharedWithOtherFilling = false;
												// An opening that shares its piece with any sharer
												// that is not an opening keeps its body unchanged.
												if(BrxUtil.isOpening(insert))
												{
													foreach(DB.ElementId sharerId in sharedOpening.SharingElements)
													{
														if(integerValue != sharerId.IntegerValue && !BrxUtil.isOpening(BrxElementId.getElement(sharerId, document)))
														{
															sharedWithOtherFilling = true;
															break;
														}
													}
												}
												if(!sharedWithOtherFilling)
												{
													// The insert body is united with the whole shared
													// piece, and the other sharers' current bodies are
													// subtracted. Example: if door D and window W share
													// piece P, D's new body is D ∪ P minus W's body.
													mergedBody = insertCacheData.Solid.boolOper(sharedOpening.SharedSolid, BrxBoolOperType.kBoolOperUnite);
													foreach(DB.ElementId sharerId in sharedOpening.SharingElements)
													{
														if(integerValue != sharerId.IntegerValue)
														{
															BrxCacheInsertData brxCacheInsertData = wallCacheData.getInsertCacheData(sharerId);
															if(brxCacheInsertData != null)
															{
																sharerInstance = (BrxElementId.getElement(sharerId, document) as FamilyInstance);
																// If this insert is hosted by another element while
																// that sharer is hosted by this wall, the merge is
																// abandoned and the insert keeps its body.
																if(insertInstance != null && insertInstance.Host != null && sharerInstance != null && sharerInstance.Host != null && insertInstance.Host.Id.IntegerValue != wall.Id.IntegerValue && sharerInstance.Host.Id.IntegerValue == wall.Id.IntegerValue)
																{
																	mergedBody = null;
																	break;
																}
																resultStatus = mergedBody.boolOper2(brxCacheInsertData.Solid, BrxBoolOperType.kBoolOperSubtract);
															}
														}
													}
												}
											}
											if(mergedBody != null)
											{
												insertCacheData.setSolid(mergedBody);
											}
											// Reveals are computed for every qualifying insert
											// with cache data, whether its body was merged or not.
											this.getInsertRevealsBodies(insertCacheData, wallCacheData);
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
			// Missing cache data or an invalid insert solid gives kInvalidInput. A host that is
			// not a DB.Wall, or an insert without a point location, gives the same, because the
			// slice needs the wall's orientation and a point.
			if(insertCacheData == null || wallCacheData == null || !BrxSolid.isValid(insertCacheData.Solid))
				return ResultStatus.kInvalidInput;
			DB.Wall wall = wallCacheData.Element as DB.Wall;
			DB.Element insert = insertCacheData.ElementId.getElement();
			DB.LocationPoint location = insert?.Location as DB.LocationPoint;
			if(wall == null || location == null)
				return ResultStatus.kInvalidInput;

			// body starts from the insert's cached opening body, and the insert's own solid from
			// BrxBodyManager is then taken out of it.
			BrxSolid body = new BrxSolid(insertCacheData.Solid.getSolid());
			BrxSolid insertBody = BrxBodyManager.instance().getSolid(insert);
			if(BrxSolid.isValid(insertBody))
			{
				// An insert that fills its opening leaves no reveals.
				body = body.boolOper(insertBody, BrxBoolOperType.kBoolOperSubtract);
				// When nothing is left, SolidExtReveal and SolidIntReveal are not touched, so any
				// earlier values remain.
				if(!BrxSolid.isValid(body))
					return ResultStatus.kOk;
			}

			BrxSolid exterior = null;
			BrxSolid interior = null;
			// The cutting line runs vertically one unit up from the insert's location point, with
			// wall.Orientation as the facing. A failed slice returns its status and leaves the
			// stored reveals unchanged.
			ResultStatus status = body.slice(DB.Line.CreateBound(location.Point, location.Point + DB.XYZ.BasisZ), wall.Orientation, true, ref exterior, ref interior);
			if(status != ResultStatus.kOk)
				return status;
			// A half that comes out invalid is stored as null, so a missing reveal reads as null.
			insertCacheData.SolidExtReveal = BrxSolid.isValid(exterior) ? exterior : null;
			insertCacheData.SolidIntReveal = BrxSolid.isValid(interior) ? interior : null;
			return ResultStatus.kOk;
		}
    }
}
