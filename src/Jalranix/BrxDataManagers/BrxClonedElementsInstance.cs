/*
 * Scans the project for elements whose stored data marks them as cloned or as having lost their
 * references, collects that data per element handler, and can later hand each collected item back
 * to be repaired. Callers register BrxIClonedElements providers with add, which wraps each one in
 * a BrxElementHandlerManagerData. checkForClonedElements asks each provider for its working
 * handlers, lists every handler's project elements and keeps data flagged kElementCloned or
 * kElementReferencesLost in that handler's ElementDataArray. fixClonedElements walks those same
 * arrays, so it acts only on what an earlier check collected.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Autodesk.Revit.Exceptions;

namespace Jalranix.BrxDataManagers
{
  public class BrxClonedElementsInstance : IDisposable
  {
    readonly BrxArray mElementHandlerManagerDataArray = new BrxArray();
    /// <summary>
    /// Static slot returned by currentInstance; calling Dispose on any instance sets it back to
    /// null.
    /// </summary>
    static BrxClonedElementsInstance mCurrentInstance = null;

    // Disposable class implementation - Start
    #region IDisposable Members
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          mCurrentInstance = null;
        }
        finally
        {
          mElementHandlerManagerDataArray.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    #endregion
    // Disposable class implementation - End

    public static BrxClonedElementsInstance currentInstance()
    {
      return mCurrentInstance;
    }

    /// <summary>
    /// Both ref flags are cleared first and set to true only when a matching element is found, so
    /// they describe this call alone. The returned status is whatever the last provider call
    /// returned, not a summary: if the last element scanned is skipped as kNotThatKindOfElement,
    /// that status is returned even when clones were found earlier.
    /// </summary>
    public ResultStatus checkForClonedElements(ref bool bExistClonedElements, ref bool bExistOrphanElements)
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      using (ElementArray elementArray = new ElementArray())
      {
        object loObject = null;

        int liElementHandlerManager;
        int liCountElementHandlerManager = mElementHandlerManagerDataArray.size();

        bExistClonedElements = false;
        bExistOrphanElements = false;

        for (liElementHandlerManager = 0; liElementHandlerManager < liCountElementHandlerManager; ++liElementHandlerManager)
        {
          BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManager) as BrxElementHandlerManagerData;
          if (loElementHandlerManager != null)
          {
            BrxIClonedElements loElementsManager = loElementHandlerManager.ClonedElements as BrxIClonedElements;
            if (loElementsManager != null)
            {
              // Runs for the manager before its ElementHandlerArray is read; this status is not
              // checked and is overwritten by the calls that follow.
              resultStatus = loElementsManager.getWorkingElementData(WorkingElementDataContext.kClonedElements, loElementHandlerManager);

              int liElementHandler;
              int liCountElementHandler = loElementHandlerManager.ElementHandlerArray.size();
              for (liElementHandler = 0; liElementHandler < liCountElementHandler; ++liElementHandler)
              {
                BrxElementHandlerData loElementHandler = loElementHandlerManager.ElementHandlerArray.getAt(liElementHandler) as BrxElementHandlerData;
                if (loElementHandler != null)
                {
                  BrxIElementHandler loIElementHandler = loElementHandler.ElementHandler;
                  if (loIElementHandler != null)
                  {
                    // One ElementArray serves every handler of every manager and is released by
                    // the using block when the scan ends.
                    resultStatus = loIElementHandler.getAllElementsInProject(elementArray);
                    foreach (Element loElement in elementArray)
                    {
                      // Test if Element is ok
                      if (loElement == null)
                        continue;

                      // The status from getData decides what happens to the element:
                      // kFamilyNotFound and kNotThatKindOfElement mean it has no data for this
                      // context and it is skipped.
                      resultStatus = loElementsManager.getData(WorkingElementDataContext.kClonedElements, loElement, ref loObject);

                      // Test if element doesnt accept getData
                      if (resultStatus == ResultStatus.kFamilyNotFound || resultStatus == ResultStatus.kNotThatKindOfElement)
                        continue;
                      else if (loObject == null)
                        continue;

                      // Test if is not a Brx element Data
                      BrxParametersData loElementData = loObject as BrxParametersData;

                      if (loElementData == null)
                        continue;

                      // Test if data gotten respond to a clone element, if it success add to the ElementHandler list
                      if (resultStatus == ResultStatus.kElementCloned)
                      {
                        // Cloned and orphaned data go into the same ElementDataArray, so only the
                        // two flags show which kinds were found.
                        bExistClonedElements = true;
                        loElementHandler.ElementDataArray.add(loElementData);
                      }
                      else if (resultStatus == ResultStatus.kElementReferencesLost)
                      {
                        bExistOrphanElements = true;
                        loElementHandler.ElementDataArray.add(loElementData);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      return resultStatus;
    }

    /// <summary>
    /// Null is ignored; otherwise, unless find reports the object as already present, the object is
    /// wrapped in a new BrxElementHandlerManagerData with ClonedElements set to it.
    /// </summary>
    public void add(BrxIClonedElements @object)
    {
      if (@object != null)
      {
        // If the object doesnt exist in the datalist
        if (!mElementHandlerManagerDataArray.find(@object))
        {
          BrxElementHandlerManagerData loObject = new BrxElementHandlerManagerData();
          if (loObject != null)
          {
            loObject.ClonedElements = @object;
            mElementHandlerManagerDataArray.add(loObject);
          }
        }
      }
    }

    /// <summary>
    /// Passes every BrxParametersData item collected by checkForClonedElements back to the provider
    /// that owns its manager, calling fixClonedElementData on it. Returns the status of the last
    /// call that completed, or kOk when nothing was collected.
    /// </summary>
    public ResultStatus fixClonedElements()
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      int liElementHandlerManager, liElementHandler, liElement;
      int liCountElementHandlerManager = mElementHandlerManagerDataArray.size();
      for (liElementHandlerManager = 0; liElementHandlerManager < liCountElementHandlerManager; liElementHandlerManager++)
      {
        BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManager) as BrxElementHandlerManagerData;
        if (loElementHandlerManager != null)
        {
          BrxIClonedElements loClonedElements = loElementHandlerManager.ClonedElements as BrxIClonedElements;
          if (loClonedElements != null)
          {
            int liCountElementHandler = loElementHandlerManager.ElementHandlerArray.size();

            for (liElementHandler = 0; liElementHandler < liCountElementHandler; ++liElementHandler)
            {
              BrxElementHandlerData loElementHandler = loElementHandlerManager.ElementHandlerArray.getAt(liElementHandler) as BrxElementHandlerData;
              if (loElementHandler != null)
              {
                int liCountElements = loElementHandler.ElementDataArray.size();
                for (liElement = 0; liElement < liCountElements; ++liElement)
                {
                  BrxParametersData loElementData = loElementHandler.ElementDataArray.getAt(liElement) as BrxParametersData;
                  if (loElementData != null)
                  {
                    // Exceptions from one item, Revit's InvalidObjectException included, are
                    // swallowed so the remaining items are still processed; a call that throws
                    // leaves resultStatus at its previous value.
                    try
                    {
                      resultStatus = loClonedElements.fixClonedElementData(loElementData);
                    }
                    catch (InvalidObjectException)
                    {

                    }
                    catch (Exception)
                    {

                    }
                  }
                }
              }
            }
          }
        }
      }

      return resultStatus;
    }
  }
}
