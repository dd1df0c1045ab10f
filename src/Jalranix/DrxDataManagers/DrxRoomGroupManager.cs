/*
 * Keeps a cache of room groups and moves their data between the tags, the cache and the import and
 * clone pipelines. A room group is an annotation tag of the room group family, and its members are
 * rooms and other room groups. getRoomGroupFromCache builds an entry on first use: it reads the
 * tag's parameters and member ids, then links the members that still resolve through
 * addElemToRoomGroup, so nested groups load recursively. getRoomGroupData returns the cached data,
 * and setRoomGroupData rebuilds the member list and leaders, then writes the parameters back to
 * the tag. getWorkingElementData, getData, setData and fixClonedElementData serve the
 * change-standard, cloned-elements and import contexts, and the class is reached as a singleton
 * through instance().
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using Microsoft.Win32;

using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;

using Jalranix.DrxGeometry;


using Jalranix.PrilavelData;
using Jalranix.DrxParameters;

namespace Jalranix.DrxDataManagers
{
   /// <summary>
   /// Manager for room group tags, taking part in element cloning and data import through the two
   /// interfaces it implements; its cache entries also link to room entries held by DrxRoomManager.
   /// </summary>
   public class DrxRoomGroupManager : DrxRoomGroupManagerBase, DrxIClonedElements, DrxIImportData
   {
      /// <summary>
      /// Sorted map from a group tag element to its DrxCacheTreeRoomGroupData. Entries are added by
      /// createEmptyRoomGroup and getRoomGroupFromCache, removed by removeCachedRoomGroupData,
      /// cleared by reset and disposed in Dispose.
      /// </summary>
      private readonly DrxSortedElementMap mCacheRoomGroups = new DrxSortedElementMap();
      /// <summary>
      /// Current-user registry subkey that holds the last used room group name;
      /// saveLastUsedRoomGroupNameAndNumber writes it and getNextAvailableRoomGroupNameAndNumber
      /// reads it.
      /// </summary>
      private string mRegPath = @"SOFTWARE\Autodesk\AreabookRevit\27.0";
      /// <summary>
      /// When true, fixClonedElementData gives a re-created tag a fresh group number and deletes
      /// the cloned tag; when false, the data is only pointed at the re-created tag.
      /// </summary>
      private bool mbFixClonedElementDataCompleteNew;

      /// <summary>
      /// Lazily created by instance() and shared with the base class through setInstanceBase.
      /// </summary>
      private static DrxRoomGroupManager mpManager = null;

      /// <summary>
      /// Registers family pairs for the given context. Change standard adds the group family with
      /// no target, cloning maps the family to itself, and import maps the ACL family onto the
      /// group family. Other contexts add nothing but still return kOk; null handler data gives
      /// kFail.
      /// </summary>
      public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
      {
         if (elementHandlerManagerData == null)
         {
            return ResultStatus.kFail;
         }

         if (context == WorkingElementDataContext.kChangeStandard)
         {
            elementHandlerManagerData.add(mRoomGroupFamily, null);
         }
         else if (context == WorkingElementDataContext.kClonedElements)
         {
            DrxFamily family = mRoomGroupFamily;
            elementHandlerManagerData.add(family, family);
         }
         else if (context == WorkingElementDataContext.kImportData)
         {
            elementHandlerManagerData.add(mRoomGroupFamilyACL, mRoomGroupFamily);
         }

         return ResultStatus.kOk;
      }

    /// <summary>
    /// Builds per-element data for the change-standard, cloned and import contexts. Only elements
    /// whose runtime type is exactly AnnotationSymbol are read; others give kNotCompatible with
    /// data set to null, and an unknown context gives kNotSet.
    /// </summary>
    public virtual ResultStatus getData(WorkingElementDataContext context, Autodesk.Revit.DB.Element elem, ref object data)
    {
        DrxRoomGroupData roomGroupData = null;
        DrxPersistencyContext persistencyContext = null;
        ResultStatus resultStatus;

        if (elem == null)
        {
            return ResultStatus.kFail;
        }

        switch (context)
        {
            case WorkingElementDataContext.kChangeStandard:
            case WorkingElementDataContext.kClonedElements:
                {
                    // Compares the exact runtime type, not with "is", so isRoomGroup and this
                    // check can disagree for derived types.
                    if (elem.GetType() == typeof(AnnotationSymbol))
                    {
                        roomGroupData = null;

                        Group grp = null;
                        DrxUtil.getGroup(elem, ref grp);

                        // A tag that sits inside a Revit group is reported as kAlreadyInList and
                        // data is left as passed in.
                        if (grp != null)
                        {
                            resultStatus = ResultStatus.kAlreadyInList;
                        }
                        else
                        {
                            // Goes through the cache, so the entry is built on first use and its
                            // SubRoomDatas list is refreshed.
                            resultStatus = getRoomGroupData(elem, ref roomGroupData);

                            // Change standard hands back the cached group data itself; the cloned
                            // path wraps it in import data with location and view details.
                            if (context == WorkingElementDataContext.kChangeStandard)
                            {
                                data = roomGroupData;
                            }
                            else
                            {
                                DrxImportData importData = new DrxImportData();

                                if (importData == null)
                                {
                                    return ResultStatus.kFail;
                                }

                                importData.ParametersData = roomGroupData;

                                importData.Location = (elem.Location as LocationPoint).Point;
                                importData.HasFamilyInstance = true;

                                ElementId ownerViewId = null;
                                AnnotationSymbol annotSymbol = elem as AnnotationSymbol;

                                if (annotSymbol != null)
                                {
                                    ownerViewId = annotSymbol.OwnerViewId;
                                }

                                // AdditionalData is read by position: the owner view id first,
                                // then the hidden flag. This path stores true for the flag, while
                                // the import path stores the tag's real hidden state.
                                List<object> lstAdditionalData = new List<object>();

                                lstAdditionalData.Add(ownerViewId);
                                lstAdditionalData.Add(true);

                                importData.AdditionalData = lstAdditionalData;

                                // Records the group's id with its member elements in the shared
                                // import instance's cloned-id array; the status is overwritten
                                // below by getParameters.
                                DrxImportDataInstance inst = DrxImportDataInstance.instance();
                                if (inst != null)
                                {
                                    resultStatus = inst.ElementIdClonedArray.addElementInitial(roomGroupData.ElementIdDrx, roomGroupData.Elements);
                                }

                                if (context == WorkingElementDataContext.kClonedElements)
                                {
                                    // Reads the tag's own element parameters into the import data,
                                    // on top of the group data stored in ParametersData.
                                    using (DrxPersistencyContext persistencyContext1 = new DrxPersistencyContext(PersistencyType.kElementParameters))
                                    {
                                        persistencyContext1.Element = elem;
                                        resultStatus = importData.getParameters(persistencyContext1);
                                    }
                                }

                                data = importData;
                            }
                        }
                    }
                    else
                    {
                        resultStatus = ResultStatus.kNotCompatible;
                        data = null;
                    }
                }
                break;
            case WorkingElementDataContext.kImportData:
                {
                    // Unlike the cloned path, this reads fresh group data from the tag with the
                    // import persistency type instead of taking the cached entry.
                    if (elem.GetType() == typeof(AnnotationSymbol))
                    {
                        using (persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParametersImport))
                        {
                            AnnotationSymbol annotSymbol = elem as AnnotationSymbol;

                            Group grp = null;
                            DrxUtil.getGroup(elem, ref grp);

                            if (grp != null)
                            {
                                resultStatus = ResultStatus.kAlreadyInList;
                            }
                            else
                            {
                                roomGroupData = new DrxRoomGroupData();

                                //storing parameters
                                persistencyContext.Element = elem;
                                // Leader data is copied from the element before the parameters are
                                // read into the same group data object.
                                DrxLeaderData.getLeaderDataFromElement(elem, roomGroupData.LeaderDataArray);
                                resultStatus = roomGroupData.getParameters(persistencyContext);

                                // kNotFound and kTransactionAborted from reading parameters end
                                // the call at once, with data left unchanged.
                                if (resultStatus == ResultStatus.kNotFound)
                                {
                                    return resultStatus;
                                }
                                else if (resultStatus == ResultStatus.kTransactionAborted)
                                {
                                    return resultStatus;
                                }

                                DrxImportData importData = new DrxImportData();
                                if (importData == null)
                                {
                                    return ResultStatus.kFail;
                                }

                                importData.ParametersData = roomGroupData;

                                importData.Location = (elem.Location as LocationPoint).Point;
                                importData.HasFamilyInstance = true;

                                if (annotSymbol != null)
                                {
                                    importData.TypeName = annotSymbol.Symbol.Name;
                                }

                                // room group elements
                                ElementId ownerViewId = annotSymbol.OwnerViewId;
                                bool isHidden = false;

                                // The hidden state is looked up in the current context's document;
                                // if the owner view does not resolve to a View, the tag counts as
                                // not hidden.
                                View ownerView = DrxContext.currentContext().document().GetElement(ownerViewId) as View;

                                if (ownerView != null)
                                {
                                    isHidden = annotSymbol.IsHidden(ownerView);
                                }

                                List<object> lstAdditionalData = new List<object>();

                                lstAdditionalData.Add(ownerViewId);
                                lstAdditionalData.Add(isHidden);

                                importData.AdditionalData = lstAdditionalData;


                                DrxImportDataInstance inst = DrxImportDataInstance.instance();

                                if (inst != null)
                                {
                                    // The result of registering the cloned ids is not kept here;
                                    // resultStatus is taken from getParameters below.
                                    inst.ElementIdClonedArray.addElementInitial(roomGroupData.ElementIdDrx, roomGroupData.Elements);
                                }

                                // Reads the element parameters into the import data through the
                                // same import context whose Element is the tag.
                                resultStatus = importData.getParameters(persistencyContext);

                                data = importData;
                            }
                        }
                    }
                    else
                    {
                        resultStatus = ResultStatus.kNotCompatible;
                        data = null;
                    }
                }
                break;
            default:
                resultStatus = ResultStatus.kNotSet;
                break;
        }

        return resultStatus;
    }

      /// <summary>
      /// Repairs a cloned group tag. When the data's LastSavedElement no longer resolves, a light
      /// gray tag of the family's first type is placed at the clone's point on its level. If the
      /// flag is set, the group gets the next free number and its parameters are written onto the
      /// new tag; otherwise the data's Element is switched to the new tag. Non-group data gives
      /// kNotCompatible.
      /// </summary>
      public virtual ResultStatus fixClonedElementData(DrxParametersData data)
      {
         AnnotationSymbol symbol = null;
         ResultStatus status = ResultStatus.kOk;

         if (data == null)
         {
            return ResultStatus.kFail;
         }
         if (data.Element == null)
         {
            return ResultStatus.kFail;
         }

         // Exact type check: data of a type derived from DrxRoomGroupData is reported as not
         // compatible.
         if (data.GetType() == typeof(DrxRoomGroupData))
         {
            DrxRoomGroupData roomGroupData = data as DrxRoomGroupData;
            symbol = null;

            AnnotationSymbolType annotationSymbolFMF = mRoomGroupFamily.FirstAnnotationSymbolType;

            Level newElementLevel = null;

            if (roomGroupData == null)
            {
               return ResultStatus.kFail;
            }

            AnnotationSymbol elementInstance = roomGroupData.Element as AnnotationSymbol;

            if (elementInstance == null)
            {
               return ResultStatus.kFail;
            }

            // A new tag is placed only when the last saved element is gone; when it still
            // resolves, nothing is placed.
            if (roomGroupData.LastSavedElement.getElement() == null)
            {
               XYZ point = ((elementInstance).Location as LocationPoint).Point;
               
                    if (annotationSymbolFMF == null)
                    {
                        return ResultStatus.kFail;
                    }

                    DrxUtil.getLevel(elementInstance, true, ref newElementLevel);

                    if (newElementLevel == null)
                    {
                        return ResultStatus.kFail;
                    }

                    // The factory's status is superseded by the symbol check: a null symbol is the
                    // failure signal.
                    status = DrxElementFactory.instance().newInstance(point, annotationSymbolFMF, newElementLevel, Colors.kLightGray, ref symbol);

                    if (symbol == null)
                    {
                        return ResultStatus.kFail;
                    }

               if (mbFixClonedElementDataCompleteNew)
               {
                    // The temporary data only serves to compute the next number; its name, read
                    // from the registry, is discarded, and the group keeps its own name.
                    using (DrxRoomGroupData newRoomGroupData = new DrxRoomGroupData())
                    {
                        getNextAvailableRoomGroupNameAndNumber(newRoomGroupData);

                        roomGroupData.Number = newRoomGroupData.Number;

                        // Saves the new number into the area calculation options and the group's
                        // current name into the registry.
                        saveLastUsedRoomGroupNameAndNumber(roomGroupData, false);

                        using (DrxPersistencyContext persistencyContext1 = new DrxPersistencyContext(PersistencyType.kElementParameters))
                        {
                            persistencyContext1.Element = symbol;
                            // Writes onto the new tag; in this branch roomGroupData.Element still
                            // points at the cloned tag, which is deleted below.
                            status = roomGroupData.setParameters(persistencyContext1);
                        }
                    }
               }
               else
               {
                    //Continue old RoomGroup
                    roomGroupData.Element = symbol;
               }
            }

            // Runs outside the re-creation branch, so with the flag set the cloned tag is deleted
            // even when its last saved element still resolved.
            if (mbFixClonedElementDataCompleteNew)
            {
               status = DrxUtil.deleteElement(elementInstance, true);
            }
         }
         else
         {
            status = ResultStatus.kNotCompatible;
         }

         return status;
      }

      /// <summary>
      /// Places a group tag for imported group data at its stored location, in its owner view,
      /// and writes the group's parameters onto it (as the floor manager does for floor areas).
      /// </summary>
      public virtual ResultStatus setData(WorkingElementDataContext context, DrxImportData data)
      {
         // Null data gives kInvalidData. Other contexts and data that is not room group data
         // succeed without placing anything.
         if (data == null)
            return ResultStatus.kInvalidData;
         DrxRoomGroupData roomGroupData = data.ParametersData as DrxRoomGroupData;
         if (context != WorkingElementDataContext.kImportData || roomGroupData == null)
            return ResultStatus.kOk;

         // Places the tag with the family's first annotation symbol type, whatever TypeName
         // getData stored.
         return DrxElementFactory.instance().newInstance(data, mRoomGroupFamily.FirstAnnotationSymbolType);
      }

      /// <summary>
      /// Nothing is checked; every input is accepted.
      /// </summary>
      public virtual ResultStatus validateData(WorkingElementDataContext context, object data)
      {
         return ResultStatus.kOk;
      }

      /// <summary>
      /// No work is needed after the import placements; returns kOk.
      /// </summary>
      public virtual ResultStatus endSetData(WorkingElementDataContext context)
      {
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Hides the base instance(). On first use it creates the manager and registers it with the
      /// base, so both accessors return the same object.
      /// </summary>
      public static new DrxRoomGroupManager instance()
      {
         if (mpManager == null)
         {
            mpManager = new DrxRoomGroupManager();

            if (mpManager != null)
            {
               setInstanceBase(mpManager);
            }
         }

         return mpManager;
      }

      /// <summary>
      /// Places a new group tag at the origin on the current view's GenLevel and caches it with the
      /// supplied data and no members. Unlike getRoomGroupFromCache, nothing is read from the tag.
      /// </summary>
      public ResultStatus createEmptyRoomGroup(DrxRoomGroupData roomGroupData, ref Element roomGroup)
      {
         using (DrxBoundingBoxXYZ box = new DrxBoundingBoxXYZ())
         {
            AnnotationSymbol symbol = null;

            // Family types are loaded on demand when none are known yet, so
            // FirstAnnotationSymbolType can resolve.
            if (mRoomGroupFamily.Types.Size == 0)
            {
               mRoomGroupFamily.getFamilyTypes();
            }

            AnnotationSymbolType annotationSymbolFMF = mRoomGroupFamily.FirstAnnotationSymbolType;

            if (annotationSymbolFMF == null)
            {
               return ResultStatus.kFail;
            }

            XYZ point = XYZ.Zero;

            ResultStatus status = DrxElementFactory.instance().newInstance(point, annotationSymbolFMF, DrxContext.currentContext().view().GenLevel, Colors.kLightGray, ref symbol);

            // The out element is set before the null check, so the caller gets null when placement
            // fails.
            roomGroup = symbol;

            if (symbol == null)
            {
               return ResultStatus.kFail;
            }

            DrxCacheTreeRoomGroupData pCachedRoomGroupData = new DrxCacheTreeRoomGroupData();

            if (pCachedRoomGroupData == null)
            {
               return ResultStatus.kFail;
            }

            // mProcessed starts false, as for entries built in getRoomGroupFromCache.
            pCachedRoomGroupData.mProcessed = false;
            pCachedRoomGroupData.mRoomGroup.setElement(roomGroup);
            pCachedRoomGroupData.mRoomGroupData = roomGroupData;
            mCacheRoomGroups.insertSorted(roomGroup, pCachedRoomGroupData);

            return status;
         }
      }

      /// <summary>
      /// Finds or builds the cache entry and returns the entry's own data object, so changes made
      /// by the caller are seen by later lookups. kFound and kAdded become kOk, and a non-group
      /// element yields no entry and kFail.
      /// </summary>
      public ResultStatus getRoomGroupData(Element roomGroup, bool bGetRoomGroupSubRoomDataArray, ref DrxRoomGroupData roomGroupData)
      {
         if (roomGroup == null)
         {
            return ResultStatus.kFail;
         }

         ResultStatus resultStatus;
         DrxCacheTreeRoomGroupData pCachedRoomGroupData = null;

         resultStatus = getRoomGroupFromCache(roomGroup, ref pCachedRoomGroupData);

         if (resultStatus == ResultStatus.kFound || resultStatus == ResultStatus.kAdded)
         {
            resultStatus = ResultStatus.kOk;
         }

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         // When requested, rebuilds the data's SubRoomDatas list from the cached rooms before it
         // is handed out.
         if (resultStatus != ResultStatus.kNotFound && bGetRoomGroupSubRoomDataArray)
         {
            resultStatus = getRoomGroupSubRoomDataArray(pCachedRoomGroupData);
         }

         // data
         roomGroupData = pCachedRoomGroupData.mRoomGroupData;

         return resultStatus;
      }

      /// <summary>
      /// Convenience overload that also refreshes the sub-room list.
      /// </summary>
      public ResultStatus getRoomGroupData(Element roomGroup, ref DrxRoomGroupData roomGroupData)
      {
         return getRoomGroupData(roomGroup, true, ref roomGroupData);
      }

      /// <summary>
      /// Rebuilds the group's Elements list from the cached sub groups and then the sub rooms,
      /// adjusts the tag's leader count and points the leaders at the members. It adds the group id
      /// to each listed room's RoomGroupIds, writes the parameters onto the tag and stores the data
      /// in the cache. Fails when the element is not an AnnotationSymbol, when the data is null or
      /// uncached, or when the leaders can't be read.
      /// </summary>
      public ResultStatus setRoomGroupData(Element roomGroup, DrxRoomGroupData roomGroupData)
      {
         AnnotationSymbol symbol = roomGroup as AnnotationSymbol;
         if (symbol == null)
         {
            return ResultStatus.kFail;
         }

         if (roomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         DrxCacheTreeRoomGroupData roomGroupCachedData = getCachedRoomGroupData(roomGroup);
         if (roomGroupCachedData == null)
         {
            return ResultStatus.kFail;
         }

         roomGroupData.Elements.Clear();

         // Member count for leaders. Example: 3 rooms and 1 sub group give 4; with 6 leaders, 2
         // are removed.
         int subElementsCount = roomGroupCachedData.mSubRooms.Count + roomGroupCachedData.mSubGroups.Count;

         //set leaders
         IList<Leader> leaderes = symbol.GetLeaders();

         if (leaderes == null)
         {
            return ResultStatus.kFail;
         }

         int leaderCount = leaderes.Count;

         //recreate or del leaders
         if (subElementsCount < leaderCount)
         {
            if (leaderCount > subElementsCount)
            {
               for (int l = leaderCount - subElementsCount; l > 0; l--)
               {
                  symbol.removeLeader();
               }
            }
         }
         else
         {
            //no leaders, then just delete
            if (roomGroupData.Leaders == YesNo.kNo)
            {
               for (int l = leaderCount; l > 0; l--)
               {
                  symbol.removeLeader();
               }
            }
            //was leaders, but now there are none, so add one per sub element
            else if (leaderCount == 0)
            {
               if (!DrxAreaCalculationInternationalizationManager.instance().ImportDataInCurrentCommand)
               {
                  if (0 < subElementsCount)
                  {
                     for (int l = subElementsCount; l > 0; l--)
                     {
                        symbol.addLeader();
                     }
                  }
               }
            }
            //recreate all
            else
            {
               if (roomGroupData.RecreateLeaders == YesNo.kYes)
               {
                  if (leaderCount < subElementsCount)
                  {
                     for (int l = subElementsCount - leaderCount; l > 0; l--)
                     {
                        symbol.addLeader();
                     }
                  }
               }
            }
         }

         // Re-read because leaders were added or removed above and the old list no longer matches
         // the tag.
         leaderes = symbol.GetLeaders();
         if (leaderes == null)
         {
            return ResultStatus.kFail;
         }

         // One index runs over the sub groups and then the rooms, so leaders go to sub groups
         // first.
         int leaderIndex = 0;
         // group
         ResultStatus status;
         foreach (DrxCacheTreeRoomGroupData pRoomGroupCachedData in roomGroupCachedData.mSubGroups)
         {
            if (pRoomGroupCachedData != null)
            {
               AnnotationSymbol subSymbol = pRoomGroupCachedData.mRoomGroup.getElement() as AnnotationSymbol;

               if (subSymbol != null)
               {
                  roomGroupData.Elements.Append(subSymbol);

                  if (leaderIndex < leaderes.Count)
                  {
                     try
                     {
                        // If the end can't be set at the member's point, the leader ends at the
                        // group tag's own point instead; the message is only kept in a local.
                        leaderes[leaderIndex].End = ((subSymbol.Location as LocationPoint).Point);
                     }
                     catch (Exception e)
                     {
                        leaderes[leaderIndex].End = ((symbol.Location as LocationPoint).Point);
                        string s = e.Message;
                     }
                  }

                  // Advances for every listed sub group, even when no leader was left for it.
                  leaderIndex++;
               }
            }
         }

         // room
         foreach (DrxCacheRoomData pRoomCachedData in roomGroupCachedData.mSubRooms)
         {
            if (pRoomCachedData != null)
            {
               Room room = pRoomCachedData.mRoom.getElementRoom();

               if (room != null)
               {
                  int index = -1;

                  if (pRoomCachedData.mRoomData != null)
                  {
                     // The room entry's list of group ids gains this group's id once; find guards
                     // against duplicates.
                     if (!pRoomCachedData.mRoomData.RoomGroupIds.find(roomGroupData.ElementId, ref index))
                     {
                        pRoomCachedData.mRoomData.RoomGroupIds.add(roomGroupData.ElementId);
                     }
                  }

                  roomGroupData.Elements.add(room);

                  if (leaderIndex < leaderes.Count)
                  {
                     // A room without a location skips the increment, so the next room takes this
                     // leader. A room whose location isn't a point keeps the leader unmoved and
                     // still uses up its index.
                     if ((room).Location == null)
                     {
                        continue;
                     }

                     else if ((room.Location).GetType() == typeof(LocationPoint))
                     {
                        try
                        {
                           leaderes[leaderIndex].End = ((room.Location as LocationPoint).Point);
                        }
                        catch (Exception e)
                        {
                           leaderes[leaderIndex].End = ((symbol.Location as LocationPoint).Point);
                           string s = e.Message;
                        }
                     }
                  }

                  leaderIndex++;
               }
            }
         }

         //general data
         using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
         {
            persistencyContext.Element = roomGroup;
            status = roomGroupData.setParameters(persistencyContext);
         }

         if (roomGroupCachedData != null)
         {
            roomGroupCachedData.mRoomGroupData = roomGroupData;
         }

         return status;
      }

      /// <summary>
      /// Runs the room group compute algorithm in its init, run, end order and returns end's
      /// status; the algorithm is disposed on leaving.
      /// </summary>
      public ResultStatus computeRoomGroupDatas() // this method works for room groups
      {
         using (DrxAlgorithmRoomGroupCompute algo = new DrxAlgorithmRoomGroupCompute())
         {
            algo.init();
            algo.run();
            return algo.end();
         }
      }

      /// <summary>
      /// Group entries hold room entries in mSubRooms, so the room manager is reset together with
      /// the group cache and both group families.
      /// </summary>
      public override void reset()
      {
         base.reset();

         DrxRoomManager.instance().reset();

         mCacheRoomGroups.reset();

         mRoomGroupFamily.reset();
         mRoomGroupFamilyACL.reset();
      }

      /// <summary>
      /// Links a room or a room group as a member of roomGroup in the cache, building either entry
      /// on first use. kFound means already linked; a room inside a Revit group gives
      /// kRoomIsInRevitGroup. Other element types change nothing and return the group lookup's
      /// status.
      /// </summary>
      public ResultStatus addElemToRoomGroup(Element elem, Element roomGroup)
      {
         DrxCacheTreeRoomGroupData pCachedRoomGroupData = null;
         DrxCacheTreeRoomGroupData pCachedElemRoomGroupData = null;
         DrxCacheRoomData pCachedRoomData = null;

         ResultStatus resultStatus;

         if (elem == null)
         {
            return ResultStatus.kFail;
         }

         if (roomGroup == null)  //roomGroup deleted, so cache is invalid
         {
            return ResultStatus.kFail;
         }

         resultStatus = getRoomGroupFromCache(roomGroup, ref pCachedRoomGroupData);

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         //adds element into the cache (mpTopGroups, mpSubGroups, mpRooms)
         if (isRoomGroup(elem) == YesNo.kYes)
         {
            pCachedElemRoomGroupData = null;

            // May build the member group's entry, which in turn loads that group's own members.
            getRoomGroupFromCache(elem, ref pCachedElemRoomGroupData);

            if (pCachedElemRoomGroupData == null)
            {
               return ResultStatus.kFail;
            }

            // When isInsideRoomGroup on the target entry reports the element group's entry, kFound
            // is returned without linking.
            if (pCachedRoomGroupData.isInsideRoomGroup(pCachedElemRoomGroupData))
            {
               return ResultStatus.kFound;
            }

            resultStatus = pCachedElemRoomGroupData.addToRoomGroup(pCachedRoomGroupData);
         }
         else if (elem.GetType() == typeof(Room))
         {
            pCachedRoomData = null;

            //check
            Group group = null;

            Room pRoom = (Room)elem;
            if (pRoom == null)
            {
               return ResultStatus.kFail;
            }

            // Rooms without a location are rejected before any cache lookup.
            if (pRoom.Location == null)
            {
               return ResultStatus.kFail;
            }

            // Only a kOk lookup that found a Revit group rejects the room.
            if (DrxUtil.getGroup(pRoom, ref group) == ResultStatus.kOk)
            {
               if (group != null)
               {
                  return ResultStatus.kRoomIsInRevitGroup;
               }
            }

            DrxRoomManager.instance().getRoomFromCache(elem, ref pCachedRoomData);
            if (pCachedRoomData == null)
            {
               return ResultStatus.kFail;
            }

            if (pCachedRoomData.isInsideRoomGroup(pCachedRoomGroupData))
            {
               return ResultStatus.kFound;
            }

            // getRoomGroupSubRoomDataArray skips rooms whose cached mRoomData is null, so the
            // room's data is loaded before linking.
            DrxRoomManager.instance().getRoomData(pRoom, ref pCachedRoomData.mRoomData);   // we must have this data

            resultStatus = pCachedRoomData.addToRoomGroup(pCachedRoomGroupData);
         }

         return resultStatus;
      }

      /// <summary>
      /// Unlinks a room or a sub group from roomGroup in the cache. Returns kOk for other element
      /// types too, and doesn't report whether the element was a member.
      /// </summary>
      public ResultStatus removeElemFromRoomGroup(Element elem, Element roomGroup)
      {
    
         DrxCacheTreeRoomGroupData pCachedRoomGroupData = null;
         // Despite its name, this holds the child group's cache entry.
         DrxCacheTreeRoomGroupData pCachedRoomData = null;
         DrxCacheRoomData pCachedElemRoomData = null;

         if (elem == null)
         {
            return ResultStatus.kFail;
         }

         if (roomGroup == null)  //item deleted, so cache is invalid
         {
            return ResultStatus.kFail;
         }

         getRoomGroupFromCache(roomGroup, ref pCachedRoomGroupData);

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         if (isRoomGroup(elem) == YesNo.kYes)
         {
            pCachedRoomData = null;

            getRoomGroupFromCache(elem, ref pCachedRoomData);

            if (pCachedRoomData == null)
            {
               return ResultStatus.kFail;
            }

            pCachedRoomGroupData.removeRoomGroup(pCachedRoomData);

            // The child's parent list is updated here as well; for rooms only removeRoom is
            // called.
            pCachedRoomData.mTopGroups.Remove(pCachedRoomGroupData);
         }
         else if (elem.GetType() == typeof(Room))
         {
            pCachedElemRoomData = null;

            DrxRoomManager.instance().getRoomFromCache(elem, ref pCachedElemRoomData);
            if (pCachedElemRoomData == null)
            {
               return ResultStatus.kFail;
            }

            pCachedRoomGroupData.removeRoom(pCachedElemRoomData);
         }

         return ResultStatus.kOk;
      }

      /// <summary>
      /// Fills the caller's array with the cached group's elements; the group entry is built on
      /// first use.
      /// </summary>
      public ResultStatus getElementsInRoomGroup(Element roomGroup, ElementArray elements)
      {
         if (roomGroup == null)   //item deleted, so cache is invalid
         {
            return ResultStatus.kFail;
         }

         if (elements == null)
         {
            return ResultStatus.kFail;
         }

         DrxCacheTreeRoomGroupData pCachedRoomGroupData = null;

         getRoomGroupFromCache(roomGroup, ref pCachedRoomGroupData);

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         return pCachedRoomGroupData.getElements(elements);
      }

      /// <summary>
      /// Same lookup as getElementsInRoomGroup, but collects the nested room groups through the
      /// cache entry.
      /// </summary>
      public ResultStatus getAllSubRoomGroupsInRoomGroup(Element roomGroup, ElementArray elements)
      {
         if (roomGroup == null)   //item deleted, so cache is invalid
         {
            return ResultStatus.kFail;
         }

         if (elements == null)
         {
            return ResultStatus.kFail;
         }

         DrxCacheTreeRoomGroupData pCachedRoomGroupData = null;

         getRoomGroupFromCache(roomGroup, ref pCachedRoomGroupData);

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         return pCachedRoomGroupData.getAllSubRoomGroups(elements);
      }

      /// <summary>
      /// Unless only the name is to be saved, stores the group's number as RoomGroupLastUsedNumber
      /// in the area calculation options and persists them. In both cases the group name goes to
      /// the registry, where getNextAvailableRoomGroupNameAndNumber reads it.
      /// </summary>
      public ResultStatus saveLastUsedRoomGroupNameAndNumber(DrxRoomGroupData roomGroupData, bool bSaveOnlyName)
      {
         ResultStatus status = ResultStatus.kOk;

         if (!bSaveOnlyName)
         {
            DrxAreaCalculationOptionsData areaCalculationOptionsData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

            if (roomGroupData == null)
            {
               return ResultStatus.kFail;
            }

            if (areaCalculationOptionsData == null)
            {
               return ResultStatus.kFail;
            }

            areaCalculationOptionsData.RoomGroupLastUsedNumber = roomGroupData.Number;

            // The persistency context gets no Element before the options are written.
            using (DrxPersistencyContext persistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
            {
               status = areaCalculationOptionsData.setParameters(persistencyContext);
            }
         }

         // key must be created if it does not already exist
         RegistryKey registryKeyM = Registry.CurrentUser.CreateSubKey(mRegPath);
         registryKeyM.SetValue("RoomGroupName", roomGroupData.Name);

         return status;
      }

      /// <summary>
      /// Checks by the family's name through DrxUtil.
      /// </summary>
      public bool isRoomGroupFamilyLoaded()
      {
         return DrxUtil.isFamilyLoaded(mRoomGroupFamily.Name);
      }

      /// <summary>
      /// Deletes the Family that owns the group family's first symbol type. The deletion's result
      /// is not checked, so kOk only means the family was found.
      /// </summary>
      public ResultStatus unloadRoomGroupFamily()
      {
         //checking because can be called without getting first getToolTypes or any other function that could get families loaded
         if (mRoomGroupFamily.Types.Size == 0)
         {
            mRoomGroupFamily.getFamilyTypes();
         }

         if (mRoomGroupFamily.FirstAnnotationSymbolType == null)
         {
            return ResultStatus.kFail;
         }

         if (((FamilySymbol)(mRoomGroupFamily.FirstAnnotationSymbolType)).Family == null)
         {
            return ResultStatus.kFail;
         }

         DrxUtil.deleteElement(((FamilySymbol)(mRoomGroupFamily.FirstAnnotationSymbolType)).Family, false);

         return ResultStatus.kOk;
      }

      /// <summary>
      /// Drops the group's entry from the sorted map after finding its index; a null or uncached
      /// element changes nothing.
      /// </summary>
      public void removeCachedRoomGroupData(Element roomGroup)
      {
         if (roomGroup != null)
         {
            getCachedRoomGroupData(roomGroup);

            DrxSortedElementMap pArray = mCacheRoomGroups;
            int index = 0;
            if (pArray.find(roomGroup, ref index))
            {
               pArray.removeAtIndex(index);
            }
         }
      }

      /// <summary>
      /// Fills srgData for one member of a group and adds the member's living area into the group's
      /// running LivingArea total. A sub group contributes its cached living area; for a room,
      /// computeArea raises the total and the difference is the room's share. Uncached members give
      /// kEmptyArray.
      /// </summary>
      public ResultStatus getRoomGroupSubRoomData(Element elem, DrxRoomGroupData roomGroupData, ref DrxRoomGroupSubRoomData srgData)
      {
         DrxAreaCalculationContext areaCalculationContext = null;
         DrxCacheTreeRoomGroupData roomGroupCachedData;
         PrilavelRoomData data = null;

         Level level = null;

         if (elem == null)
         {
            return ResultStatus.kFail;
         }

         if (isRoomGroup(elem) == YesNo.kYes)
         {
            roomGroupCachedData = getCachedRoomGroupData(elem);

            if (roomGroupCachedData == null)
            {
               return ResultStatus.kEmptyArray;
            }

            srgData.Name = roomGroupCachedData.mRoomGroupData.Name;
            srgData.Number = roomGroupCachedData.mRoomGroupData.Number;
            srgData.LivingArea = roomGroupCachedData.mRoomGroupData.LivingArea;
            // Example: a sub group with LivingArea 20 raises a parent total of 35 to 55.
            roomGroupData.LivingArea = srgData.LivingArea + roomGroupData.LivingArea;
            DrxUtil.getLevel(elem, true, ref level);
              
            if (level != null)
            {
               srgData.Level = level.Name;   //value for level in svd for room_group should be that is the level determined by the level data
            }
                                          //element level is visible from all levels         
            srgData.Element = elem;
         }
         else if (elem.GetType() == typeof(Room))
         {
            if (DrxRoomManager.instance().getCachedRoomData(elem) == null)
            {
               return ResultStatus.kEmptyArray;
            }

            data = null;

            Room room = elem as Room;
            // Total before the room's area is computed; e.g. 50 before and 62 after computeArea
            // give the room 12.
            double initialTotalArea = roomGroupData.LivingArea;

            if (room == null)
            {
               return ResultStatus.kFail;
            }

            DrxRoomManager.instance().getRoomData(room, ref data);

            srgData.Name = data.CategoryData.Name;
            srgData.Number = data.Number;

            // The area context carries the parent group's data, so computeArea can add into
            // roomGroupData.LivingArea.
            using (areaCalculationContext = new DrxAreaCalculationContext(AreaCalculationType.kUnfinishedLivingReal))
            {
               level = null;
               areaCalculationContext.RoomGroupData = roomGroupData;
               areaCalculationContext.RoomGroup = elem;
               data.computeArea(areaCalculationContext);
               srgData.LivingArea = roomGroupData.LivingArea - initialTotalArea;
               var resultStatus = DrxUtil.getLevel(elem, ref level);
               if (level != null)
               {
                  srgData.Level = level.Name;
               }

               srgData.Element = elem;
               // For rooms the result is the level lookup's status; sub groups and other types
               // return kOk.
               return (resultStatus);
            }
         }

         return ResultStatus.kOk;
      }

      /// <summary>
      /// Replaces the array's contents with the data of the group's direct parents (mTopGroups).
      /// Uses no lazy loading: an uncached or null group gives kFail and leaves the array
      /// untouched.
      /// </summary>
      public ResultStatus getRoomGroupParents(Element roomGroup, DrxArray roomGroupDatas)
      {
         if (roomGroupDatas == null)
         {
            return ResultStatus.kFail;
         }
         
         DrxCacheTreeRoomGroupData pCachedRoomGroupData = getCachedRoomGroupData(roomGroup);

         if (pCachedRoomGroupData == null)
         {
            return ResultStatus.kFail;
         }

         roomGroupDatas.removeAll();
         
         for (int i = 0; i < pCachedRoomGroupData.mTopGroups.Count; i++)
         {
            DrxCacheTreeRoomGroupData pParentRoomGroupData = pCachedRoomGroupData.mTopGroups[i];

            if (pParentRoomGroupData != null)
            {
               roomGroupDatas.add(pParentRoomGroupData.mRoomGroupData);
            }
         }

         return ResultStatus.kOk;
      }

      /// <summary>
      /// Returns the data of the first parent group in the room's cache entry; further parents are
      /// ignored and null means none.
      /// </summary>
      public DrxRoomGroupData getRoomParent(Element room)
      {
         DrxCacheRoomData roomCachedData = null;

         DrxRoomManager.instance().getRoomFromCache(room, ref roomCachedData);

         if (roomCachedData == null)
         {
            return null;
         }

         if (roomCachedData.mTopGroups.Count > 0)
         {
            DrxCacheTreeRoomGroupData pCachedRoom = roomCachedData.mTopGroups[0];
            if (pCachedRoom == null)
            {
               return null;
            }

            return (pCachedRoom.mRoomGroupData) as DrxRoomGroupData;
         }

         return null;
      }

      /// <summary>
      /// Looks only at entries already in the caches and builds none, so a group or room not loaded
      /// yet reports kNo.
      /// </summary>
      public YesNo isElemInsideRoomGroup(Element elem, Element roomGroup)
      {
         YesNo result = YesNo.kNo;    //default = 0

         if (elem == null)
         {
            return YesNo.kNo;
         }

         if (roomGroup == null)
         {
            return YesNo.kNo;
         }

         DrxCacheTreeRoomGroupData pCachedRoomGroupData = getCachedRoomGroupData(roomGroup);

         if (pCachedRoomGroupData == null)
         {
            return YesNo.kNo;
         }

         if (isRoomGroup(elem) == YesNo.kYes)
         {
            DrxCacheTreeRoomGroupData pCachedElemRoomGroupData = getCachedRoomGroupData(elem);

            if (pCachedElemRoomGroupData == null)
            {
               return YesNo.kNo;
            }

            if (pCachedElemRoomGroupData.isInsideRoomGroup(pCachedRoomGroupData))
            {
               result = YesNo.kYes;
            }
         }
         else if (elem.GetType() == typeof(Room))
         {
            DrxCacheRoomData pCachedElemRoomData = DrxRoomManager.instance().getCachedRoomData(elem);

            if (pCachedElemRoomData == null)
            {
               return YesNo.kNo;
            }

            result = pCachedElemRoomData.isInsideRoomGroup(pCachedRoomGroupData) == false ? YesNo.kNo : YesNo.kYes;
         }

         return result;
      }


      /// <summary>
      /// Read by fixClonedElementData to choose between re-numbering the re-created tag and
      /// pointing the data at it.
      /// </summary>
      public bool FixClonedElementDataCompleteNew
      {
         get
         {
            return mbFixClonedElementDataCompleteNew;
         }
         set
         {
            mbFixClonedElementDataCompleteNew = value;
         }
      }


      /// <summary>
      /// Exposes the live map itself, not a copy.
      /// </summary>
      public DrxSortedElementMap CacheRoomGroups
      {
         get { return mCacheRoomGroups; }
      }


      /// <summary>
      /// An annotation symbol of the room group tag family is a room group.
      /// </summary>
      public YesNo isRoomGroup(Element elem)
      {
         // Uses "is", so types derived from AnnotationSymbol pass here, unlike the exact type
         // checks in getData and the member methods.
         return (elem is AnnotationSymbol && mRoomGroupFamily.isFamilyInstances(elem)) ? YesNo.kYes : YesNo.kNo;
      }

      /// <summary>
      /// The cache entry of a room group: kFound when it was read in this command, kAdded when it
      /// is read (with the group tag's data, its members kept in the tag's extended data joining
      /// it) now, kNotFound when the element is no room group.
      /// </summary>
      public ResultStatus getRoomGroupFromCache(Element roomGroup, ref DrxCacheTreeRoomGroupData cachedData)
      {
         // A cached entry is returned before any tag check, so repeated lookups don't reread the
         // tag.
         cachedData = getCachedRoomGroupData(roomGroup);
         if (cachedData != null)
            return ResultStatus.kFound;
         if (isRoomGroup(roomGroup) != YesNo.kYes)
            return ResultStatus.kNotFound;

         DrxRoomGroupData roomGroupData = new DrxRoomGroupData();
         using (DrxPersistencyContext context = new DrxPersistencyContext(PersistencyType.kElementParameters))
         {
            context.Element = roomGroup;
            // The read status is not checked; the entry is built from whatever was read.
            roomGroupData.getParameters(context);
         }
         cachedData = new DrxCacheTreeRoomGroupData();
         cachedData.mProcessed = false;
         cachedData.mRoomGroup.setElement(roomGroup);
         cachedData.mRoomGroupData = roomGroupData;
         // Inserted before the members are loaded: addElemToRoomGroup looks the group up again,
         // and this lets it find the entry instead of building it anew.
         mCacheRoomGroups.insertSorted(roomGroup, cachedData);
         List<int> memberIds = new List<int>();
         // Member element ids come from the tag's extended data parameter; ids that no longer
         // resolve to an element are skipped.
         DrxParametersManager.instance().getParameter(roomGroup, Parameters.kParACIGenericAnnotationExtendedData, memberIds);
         foreach (int memberId in memberIds)
         {
            Element member = roomGroup.Document.GetElement(new ElementId(memberId));
            if (member != null)
               addElemToRoomGroup(member, roomGroup);
         }
         // After linking, the collected members are appended to the data's Elements.
         using (ElementArray members = new ElementArray())
         {
            cachedData.getElements(members);
            roomGroupData.Elements.add(members);
         }
         return ResultStatus.kAdded;
      }

      /// <summary>
      /// Lists the rooms of a cached group in its data, one entry a room with the room's name,
      /// number and areas.
      /// </summary>
      private ResultStatus getRoomGroupSubRoomDataArray(DrxCacheTreeRoomGroupData cachedData)
      {
         // The list is cleared and rebuilt from rooms only; sub groups and rooms without loaded
         // room data are left out.
         DrxRoomGroupSubRoomDataArray subRoomDatas = cachedData.mRoomGroupData.SubRoomDatas;
         subRoomDatas.removeAll();
         foreach (DrxCacheRoomData cachedRoom in cachedData.mSubRooms)
         {
            if (cachedRoom?.mRoomData == null)
               continue;
            DrxRoomGroupSubRoomData subRoomData = new DrxRoomGroupSubRoomData();
            subRoomData.copyFrom(cachedRoom.mRoomData);
            subRoomDatas.add(subRoomData);
         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// The next group number: one above the last one used in the project (kept in the area
      /// calculation options) and above those its group tags carry, "1" when none was used yet;
      /// the name is the last one used (kept in the registry by saveLastUsedRoomGroupNameAndNumber),
      /// empty when none was.
      /// </summary>
      public void getNextAvailableRoomGroupNameAndNumber(DrxRoomGroupData roomGroupData)
      {
         // Null data is ignored.
         if (roomGroupData == null)
            return;
         DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
         int lastNumber = 0, number = 0;
         // An unparsable stored number leaves lastNumber at 0, as TryParse sets its output to 0 on
         // failure.
         if (options != null)
            int.TryParse(options.RoomGroupLastUsedNumber, out lastNumber);
         // A number a group of the project already carries is not free.
         using (ElementArray tags = new ElementArray())
         {
            mRoomGroupFamily.getAllElementsInProject(tags);
            string name = null, groupNumber = null;
            // Example: a stored "7" and tags numbered 3, 12 and "A1" give a maximum of 12, so the
            // new number is "13".
            foreach (Element tag in tags)
               if (getRoomGroupDataParameters(tag, ref name, ref groupNumber) == ResultStatus.kOk && int.TryParse(groupNumber, out number))
                  lastNumber = Math.Max(lastNumber, number);
         }
         roomGroupData.Number = (lastNumber + 1).ToString();
         // A missing key or value yields an empty name; a value that isn't a string yields null
         // through the "as" cast.
         using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(mRegPath))
            roomGroupData.Name = (registryKey != null) ? registryKey.GetValue("RoomGroupName", string.Empty) as string : string.Empty;
      }

      /// <summary>
      /// Reads the group tag's name and number and lists the group's cached rooms; the other
      /// outputs stay as passed in.
      /// </summary>
      public ResultStatus getRoomGroupDataParameters(DrxPersistencyContext context, ref string name, ref string number,
         ref double livingArea, ref double realArea, ref double unfinishedArea, ref double circumference,
         ElementArray elements, DrxElementId lastSavedElement, DrxArray subRoomDatas, DrxElementId scheduleElementId)
      {
         // A null context or a context without an element gives kInvalidInput.
         Element roomGroup = context?.Element;
         if (roomGroup == null)
            return ResultStatus.kInvalidInput;
         ResultStatus status = getRoomGroupDataParameters(roomGroup, ref name, ref number);
         DrxCacheTreeRoomGroupData cachedData = getCachedRoomGroupData(roomGroup);
         // Elements are filled only when the group is already cached; no entry is built here, and
         // the returned status is that of the name and number read.
         if (cachedData != null && elements != null)
            cachedData.getElements(elements);
         return status;
      }

      /// <summary>
      /// Plain cache lookup that builds nothing. Null elements and exceptions from the map lookup
      /// both end in null.
      /// </summary>
      private DrxCacheTreeRoomGroupData getCachedRoomGroupData(Element roomGroup)
      {
         object newObject = null;

         if (roomGroup == null)
         {
            return null;
         }

         try
         {
            newObject = mCacheRoomGroups.getAt(roomGroup);

         }
         catch (Autodesk.Revit.Exceptions.InvalidObjectException)
         {
         }
         catch (Exception)
         {
            //General exception for dispose objects after calling garbage collector (if garbage collector has these objects, will already be disposed and this causes an error not catched by previous catches
         }

         return newObject as DrxCacheTreeRoomGroupData;
      }


      /// <summary>
      /// Empty hook, called first from Dispose(true).
      /// </summary>
      public void disposeManagedResources()
         {
         }
        /// <summary>
        /// The nested finally blocks run base disposal and then the cache disposal even if an
        /// earlier step throws. Without disposing, only the base is disposed and the cache map is
        /// left alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    disposeManagedResources();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        mCacheRoomGroups.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

   }
}
