/*
 * Keeps one shared current instance and a table that pairs each registered RrxIClonedElements
 * handler with a list of parameter data. Callers register handlers, then call
 * checkForClonedElements, which walks every project element that each handler's working element
 * data yields and files the data of elements reported as cloned or as having lost references.
 * fixClonedElements then passes each filed entry back to the handler that reported it. The virtual
 * handler methods here are defaults that report nothing, so handlers override them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxDataManagers
{
   // automatically manage RrxIClonedElements singleton
   public class RrxClonedElementsInstance : RrxIClonedElements, IDisposable
   {
      /// <summary>
      /// Returns the most recently constructed instance, or null once Dispose(true) has run on any
      /// instance.
      /// </summary>
      static public RrxClonedElementsInstance currentInstance()
      {
         return mCurrentInstance;
      }

      public RrxClonedElementsInstance()
      {
         mCurrentInstance = this;
      }

      public virtual ResultStatus fixClonedElementData(RrxData.RrxParametersData data)
      {
         return ResultStatus.kNotImplementedYet;
      }

      /// <summary>
      /// A handler that returns null here is skipped entirely by checkForClonedElements.
      /// </summary>
      public virtual RrxUtils.RrxIElementDataArray getWorkingElementData()
      {
         return null;
      }

      public virtual ResultStatus getData(Element elem, ref RrxData.RrxParametersData data)
      {
         return ResultStatus.kNotImplementedYet;
      }

      /// <summary>
      /// Returns the status of the last call it made, so kOk when nothing was examined; the two
      /// flags say whether any cloned or orphaned element was found across all handlers.
      /// </summary>
      public ResultStatus checkForClonedElements(ref bool bExistClonedElements, ref bool bExistOrphanElements)
      {
         ResultStatus res = ResultStatus.kOk;
         using (ElementArray elements = new ElementArray())
         {
            // data is passed by ref across every element and handler, so getData decides whether a
            // new object is produced.
            Jalranix.RrxData.RrxParametersData data = null;
            bExistClonedElements = false;
            bExistOrphanElements = false;
            foreach (KeyValuePair<RrxIClonedElements, RrxParametersDataArray> kvp in mObjects)
            {
               RrxIClonedElements pClone = kvp.Key;
               RrxParametersDataArray dataArr = kvp.Value;
               if (pClone != null && dataArr != null)
               {
                  RrxIElementDataArray pWorkingData = pClone.getWorkingElementData();
                  if (pWorkingData != null)
                  {
                     foreach (RrxIElementData pWorking in pWorkingData)
                     {
                        if (pWorking == null) continue;

                        res = pWorking.getAllElementsInProject(elements);
                        foreach (Element elem in elements)
                        {
                           if (elem == null) continue;
                           res = pClone.getData(elem, ref data);
                           // kInvalidData and kNotThatKindOfElement skip the element; of the other
                           // statuses only kElementCloned and kElementReferencesLost record data,
                           // and anything else is ignored.
                           switch (res)
                           {
                              case ResultStatus.kInvalidData:
                              case ResultStatus.kNotThatKindOfElement: continue;
                           }
                           if (data == null) continue;

                           if (res == ResultStatus.kElementCloned)
                           {
                              bExistClonedElements = true;
                              dataArr.Add(data);
                           }
                           else if (res == ResultStatus.kElementReferencesLost)
                           {
                              bExistOrphanElements = true;
                              dataArr.Add(data);
                           }
                        }
                     }
                  }
               }
            }
         }
         return res;
      }

      /// <summary>
      /// Null and already registered handlers are ignored, so each handler has one data list.
      /// </summary>
      public void Register(RrxIClonedElements obj)
      {
         if (obj != null && mObjects.ContainsKey(obj) == false)
         {
            RrxParametersDataArray dataArr = new RrxParametersDataArray();
            if (dataArr != null)
            {
               mObjects.Add(obj, dataArr);
            }
         }
      }

      /// <summary>
      /// Exceptions from a handler are swallowed so the remaining entries are still processed; the
      /// returned status is that of the last fixClonedElementData call that returned.
      /// </summary>
      public ResultStatus fixClonedElements()
      {
         ResultStatus res = ResultStatus.kOk;
         foreach (KeyValuePair<RrxIClonedElements, RrxParametersDataArray> kvp in mObjects)
         {
            RrxIClonedElements pClone = kvp.Key;
            RrxParametersDataArray dataArr = kvp.Value;
            if (pClone == null || dataArr == null) continue;

            foreach (RrxParametersData data in dataArr)
            {
               if (data != null)
               {
                  try { res = pClone.fixClonedElementData(data); }
                  catch (Autodesk.Revit.Exceptions.InvalidObjectException) { }
                  catch (Exception) { }
               }
            }
         }
         return res;
      }

      // free resource
      protected virtual void Dispose(Boolean disposing)
      {
         // Only an explicit Dispose clears the shared static reference, whichever instance is
         // current.
         if (disposing)
         {
            mCurrentInstance = null;
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);          
      }

      private readonly System.Collections.Generic.Dictionary<RrxIClonedElements, RrxParametersDataArray> mObjects
         = new System.Collections.Generic.Dictionary<RrxIClonedElements, RrxParametersDataArray>();

      static private RrxClonedElementsInstance mCurrentInstance = null;
   }
}
