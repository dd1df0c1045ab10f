/*
 * Collects import data from the project's elements through registered BrxIImportData providers,
 * then writes it back in three ordered passes. add wraps each provider in a
 * BrxElementHandlerManagerData. getElementData asks each provider for its element handlers, stores
 * each element's BrxImportData in that handler's ElementDataArray and, in the kImportData context,
 * reads family-type parameters into ElementTypeDataArray. setElementData applies family-type
 * parameters first, then instance data using the context remembered from getElementData, then a
 * final kImportData pass, regenerating the document between passes. instance() hands out one
 * shared object, and reset empties its collected data between runs.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Jalranix.BrxParameters;

using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
  public class BrxImportDataInstance : IDisposable
  {
    readonly BrxArray mElementHandlerManagerDataArray = new BrxArray();
    /// <summary>
    /// Created lazily by instance() and kept in this static field; Dispose does not clear it.
    /// </summary>
    static BrxImportDataInstance mInstance = null;
    /// <summary>
    /// Context from the most recent getElementData call, used by the second pass of setElementData;
    /// if getElementData has not run, that pass uses this kClonedElements default.
    /// </summary>
    WorkingElementDataContext mContext = WorkingElementDataContext.kClonedElements;
    readonly BrxElementIdClonedArray mElementIdClonedArray = new BrxElementIdClonedArray();

    // Disposable class implementation - Start
    #region IDisposable Members
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {

        }
        finally
        {
          try
          {
            mElementIdClonedArray.Dispose();
          }
          finally
          {
            mElementHandlerManagerDataArray.Dispose();
          }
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

    public ResultStatus getElementData(WorkingElementDataContext context)
    {
      ResultStatus resultStatus = ResultStatus.kOk;
      using (ElementArray elementArray = new ElementArray())
      {
        object loObject = null;

        int liCountElementHandlerManager = mElementHandlerManagerDataArray.size();
        int liElementHandlerManager;

        // Stored before the scan so that setElementData later writes with the same context.
        mContext = context;

        for (liElementHandlerManager = 0; liElementHandlerManager < liCountElementHandlerManager; ++liElementHandlerManager)
        {
          BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManager) as BrxElementHandlerManagerData;
          if (loElementHandlerManager != null)
          {
            BrxIImportData loImportData = loElementHandlerManager.ImportData as BrxIImportData;
            if (loImportData != null)
            {
              // Runs before the manager's ElementHandlerArray is read; its status is not checked
              // and is overwritten by later calls.
              resultStatus = loImportData.getWorkingElementData(context, loElementHandlerManager);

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
                    BrxFamily loFamilyElementHandler = null;

                    // The exact type match means a subclass of BrxFamily is not handled as a
                    // family here; a matching handler has its family name reset to the project
                    // culture before its elements are listed.
                    if (loIElementHandler.GetType() == typeof(BrxFamily))
                    {
                      loFamilyElementHandler = loIElementHandler as BrxFamily;
                      (loIElementHandler as BrxFamily).FamilyName.reset(BrxResourceManagerProvider.getProjectCulture());
                    }

                    resultStatus = loIElementHandler.getAllElementsInProject(elementArray);
                    foreach (Element loElement in elementArray)
                    {
                      // Test if Element is ok
                      if (loElement == null)
                        continue;

                      // Cleared for each element so that the previous element's data is not reused
                      // when getData leaves the value unassigned.
                      loObject = null;
                      resultStatus = loImportData.getData(context, loElement, ref loObject);

                      // Test if element doesnt accept getData
                      if (resultStatus == ResultStatus.kFamilyNotFound || resultStatus == ResultStatus.kNotThatKindOfElement)
                        continue;
                      // Test if element is a clone element
                      else if (resultStatus == ResultStatus.kElementCloned || resultStatus == ResultStatus.kElementReferencesLost)
                        continue;
                      else if (loObject == null)
                        continue;

                      // Test if is not a Brx element Data
                      BrxImportData loElementData = loObject as BrxImportData;

                      if (loElementData == null)
                        continue;

                      loElementHandler.ElementDataArray.add(loElementData);
                    }

                    // Get the data from the family types
                    if (loFamilyElementHandler != null && loElementHandler.ElementTypeSetDataHandler != null && context == WorkingElementDataContext.kImportData)
                    {
                      // If we didnt get the family types, try reload it and try to get the family types
                      if (loFamilyElementHandler.DBFamily == null)
                      {
                        // Reached only for an exact BrxFamily handler that also has an
                        // ElementTypeSetDataHandler, and only in the kImportData context. When
                        // DBFamily is missing, isFamilyLoaded gets one chance to provide it; if it
                        // is still null, continue skips the family-type step and moves on to the
                        // next handler.
                        bool lbFamilyLoaded = loFamilyElementHandler.isFamilyLoaded();
                        if (!lbFamilyLoaded || (loFamilyElementHandler.DBFamily == null))
                          continue;
                      }

                      // Family-type parameters go into ElementTypeDataArray, which the first pass
                      // of setElementData reads back as BrxParameterDataArray items; validateData
                      // then checks that array for the import context.
                      BrxParameterUtil.getParametersFromFamilyTypes(loFamilyElementHandler.DBFamily, loFamilyElementHandler.FamilyId, loElementHandler.ElementTypeDataArray);
                      resultStatus = loImportData.validateData(WorkingElementDataContext.kImportData, loElementHandler.ElementTypeDataArray);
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
    /// wrapped in a new BrxElementHandlerManagerData with ImportData set to it.
    /// </summary>
    public void add(BrxIImportData @object)
    {
      if (@object != null)
      {
        // If the object doesnt exist in the datalist
        if (!mElementHandlerManagerDataArray.find(@object))
        {
          BrxElementHandlerManagerData loObject = new BrxElementHandlerManagerData();
          if (loObject != null)
          {
            loObject.ImportData = @object;
            mElementHandlerManagerDataArray.add(loObject);
          }
        }
      }
    }

    /// <summary>
    /// The order of the passes matters: family types are set first, instance data second, and a
    /// final kImportData setData pass runs over the same items. The document is regenerated after
    /// each of the first two passes so the next pass works on the updated model. Returns the last
    /// status assigned, not a combined result.
    /// </summary>
    public ResultStatus setElementData()
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      // First iteration
      // Set the parameters of the family types
      int liCountElementHandlerManager = mElementHandlerManagerDataArray.size();
      for (int liElementHandlerManagerIndex = 0; liElementHandlerManagerIndex < liCountElementHandlerManager; ++liElementHandlerManagerIndex)
      {
        BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManagerIndex) as BrxElementHandlerManagerData;
        // Managers without import data are skipped; the inner loop bounds call size() on every
        // iteration, while the manager count is read once above.
        if (loElementHandlerManager != null && loElementHandlerManager.ImportData != null)
        {
          for (int liElementHandlerIndex = 0; liElementHandlerIndex < loElementHandlerManager.ElementHandlerArray.size(); ++liElementHandlerIndex)
          {
            BrxElementHandlerData loElementHandler = loElementHandlerManager.ElementHandlerArray.getAt(liElementHandlerIndex) as BrxElementHandlerData;
            if (loElementHandler != null && loElementHandler.ElementTypeSetDataHandler != null)
            {
              BrxIElementHandler loIElementHandler = loElementHandler.ElementTypeSetDataHandler;

              // Family types are written through ElementTypeSetDataHandler, a field separate from
              // the handler used to read elements. getFamilyTypes is tried when DBFamily is null,
              // and its status is overwritten by the setter calls that follow.
              if (loIElementHandler != null && loIElementHandler.GetType() == typeof(BrxFamily))
              {
                // If we didnt get the family types, try reload it and try to get the family types
                if ((loIElementHandler as BrxFamily).DBFamily == null)
                  resultStatus = (loIElementHandler as BrxFamily).getFamilyTypes();

                for (int liParameterFamilyTypes = 0; liParameterFamilyTypes < loElementHandler.ElementTypeDataArray.size(); ++liParameterFamilyTypes)
                {
                  // Entries that are not BrxParameterDataArray are skipped.
                  BrxParameterDataArray lElementParamFamilyTypes = loElementHandler.ElementTypeDataArray.getAt(liParameterFamilyTypes) as BrxParameterDataArray;
                  if (lElementParamFamilyTypes != null)
                    resultStatus = BrxParameterUtil.setParametersFromFamilyTypes(loIElementHandler, lElementParamFamilyTypes);
                }
              }
            }
          }
        }
      }

      // Regenerate
      //----------------
      BrxUtil.documentRegenerate(null);
      //----------------

      // Second iteration
      // Setting actual data
      for (int liElementHandlerManagerIndex = 0; liElementHandlerManagerIndex < liCountElementHandlerManager; ++liElementHandlerManagerIndex)
      {
        // Runs after the first regeneration, so the family-type parameter changes are in the model
        // before instance data is written.
        BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManagerIndex) as BrxElementHandlerManagerData;
        if (loElementHandlerManager != null)
        {
          BrxIImportData loIImportData = loElementHandlerManager.ImportData as BrxIImportData;
          if (loIImportData != null)
          {
            // The progress dialog advances once before and once after each provider, and only
            // while a dialog is shown; with three providers it steps six times.
            if (BrxUiManager.instance().getCurrentProgressDialog() != null)
              BrxUiManager.instance().ProgressDialogPerfomStep(false);

            for (int liElementHandlerIndex = 0; liElementHandlerIndex < loElementHandlerManager.ElementHandlerArray.size(); ++liElementHandlerIndex)
            {
              BrxElementHandlerData loElementHandler = loElementHandlerManager.ElementHandlerArray.getAt(liElementHandlerIndex) as BrxElementHandlerData;
              if (loElementHandler != null)
              {
                for (int liElementDataIndex = 0; liElementDataIndex < loElementHandler.ElementDataArray.size(); ++liElementDataIndex)
                {
                  // Every item is written with mContext; setData's result is ignored in this pass,
                  // and only endSetData's status is kept.
                  BrxImportData loImportData = loElementHandler.ElementDataArray.getAt(liElementDataIndex) as BrxImportData;
                  if (loImportData != null)
                    loIImportData.setData(mContext, loImportData);
                }
              }
            }

            // Called once per provider, after all of its items have gone through setData.
            resultStatus = loIImportData.endSetData(mContext);

            if (BrxUiManager.instance().getCurrentProgressDialog() != null)
              BrxUiManager.instance().ProgressDialogPerfomStep(false);
          }
        }
      }

      // Regenerate
      //------------------
      BrxUtil.documentRegenerate(null);
      //------------------

      // Third iteration
      // Process all elements that need it after all the elements were imported
      for (int liElementHandlerManagerIndex = 0; liElementHandlerManagerIndex < liCountElementHandlerManager; ++liElementHandlerManagerIndex)
      {
        // Runs after the second regeneration over the same items, always in the kImportData
        // context whatever mContext holds, so in a kImportData run each item's setData is called
        // twice.
        BrxElementHandlerManagerData loElementHandlerManager = mElementHandlerManagerDataArray.getAt(liElementHandlerManagerIndex) as BrxElementHandlerManagerData;
        if (loElementHandlerManager != null)
        {
          BrxIImportData loIImportData = loElementHandlerManager.ImportData as BrxIImportData;
          if (loIImportData != null)
          {
            for (int liElementHandlerIndex = 0; liElementHandlerIndex < loElementHandlerManager.ElementHandlerArray.size(); ++liElementHandlerIndex)
            {
              BrxElementHandlerData loElementHandler = loElementHandlerManager.ElementHandlerArray.getAt(liElementHandlerIndex) as BrxElementHandlerData;
              if (loElementHandler != null)
              {
                for (int liElementDataIndex = 0; liElementDataIndex < loElementHandler.ElementDataArray.size(); ++liElementDataIndex)
                {
                  BrxImportData loImportData = loElementHandler.ElementDataArray.getAt(liElementDataIndex) as BrxImportData;
                  if (loImportData != null)
                    resultStatus = loIImportData.setData(WorkingElementDataContext.kImportData, loImportData);
                }
              }
            }
          }
        }
      }

      // The status of the last setData in the third pass, or an earlier status when no items were
      // collected.
      return resultStatus;
    }

    /// <summary>
    /// Clears the collected managers and cloned ids but leaves mContext as the last getElementData
    /// set it.
    /// </summary>
    public void reset()
    {
      mElementHandlerManagerDataArray.removeAll();
      mElementIdClonedArray.removeAll();
    }

    public BrxElementIdClonedArray ElementIdClonedArray
    {
      get
      {
        return mElementIdClonedArray;
      }
    }

    public BrxArray ElementHandlerManagerDataArray
    {
      get
      {
        return mElementHandlerManagerDataArray;
      }
    }

    /// <summary>
    /// Creates the shared instance on the first call and returns that same object on every later
    /// call.
    /// </summary>
    public static BrxImportDataInstance instance()
    {
      if (mInstance == null)
      {
        mInstance = new BrxImportDataInstance();
        if (mInstance == null)
          return null;
      }

      return mInstance;
    }
  }
}
