/*
 * Captures how one Revit element looks in its view (its type name, projection line color, pattern
 * and weight overrides, and hidden state) and writes that snapshot back onto an element later.
 * getParameters fills the private fields from a BrxPersistencyContext whose Element is the source.
 * setParameters applies the same fields to the context's Element, and uses a BrxFamily passed as
 * the context's AdditionalData to find the type by name. Both methods pick the view the same way:
 * the element's owner view if it has one, otherwise whatever BrxUtil.getView returns for the
 * project module. The two BrxElementId fields are owned by the instance and released in Dispose.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Jalranix.BrxEnums;

using Jalranix.BrxUtils;
using Jalranix.BrxParameters;

namespace Jalranix.BrxData
{
    public class BrxImportData : IComparable, BrxIPersistency, IDisposable
    {
        private BrxParametersData	mParametersData;
        private XYZ					mLocation;
        /// <summary>
        /// Created with the instance and disposed in Dispose; nothing in this class writes to it,
        /// so OwnerViewId always hands out this same object.
        /// </summary>
        private BrxElementId		mOwnerViewId = new BrxElementId();
        private bool				mbHasFamilyInstance;
        private object				mAdditionalData;
        private String				mTypeName;
        /// <summary>
        /// Null when the source had no override or an invalid color; setParameters then sets no
        /// color.
        /// </summary>
        private Color				mProjColor;
        private bool				mbIsHidden;
        /// <summary>
        /// Filled by getParameters through setElement; setParameters uses it only if it resolves to
        /// a LinePatternElement.
        /// </summary>
        private BrxElementId		mProjLinePatternId = new BrxElementId();
        /// <summary>
        /// A value of zero or below is not written back by setParameters.
        /// </summary>
        private int					mnProjLineWeight;

        /// <summary>
        /// Returns -1 for any argument, null included, without looking at the fields.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return -1;
        }

        public virtual ResultStatus getParameters(BrxPersistencyContext context)
        {
            Element elem = null;
            View view = null;
            Element type = null;

            if (context == null)
            {
                return ResultStatus.kInvalidData;
            }

            elem = context.Element;
            if (null == elem)
            {
                return ResultStatus.kInvalidData;
            }

            // The type name is kept rather than the id, so setParameters can match a type by name
            // through BrxFamily.getFamilyTypeByName. An element whose type can't be fetched leaves
            // mTypeName as it was.
            if (elem.GetTypeId() != null)
            {
                type = BrxElementId.getElement(elem.GetTypeId());
            }
            if (null != type)
            {
                this.mTypeName = type.Name;
            }

            // View-specific elements are read in their owner view, and model elements fall back to
            // BrxUtil.getView. Without a view no override can be read, so the call fails with
            // kInvalidData, possibly after mTypeName has already changed.
            if (elem.OwnerViewId != null && elem.OwnerViewId != ElementId.InvalidElementId)
            {
                view = BrxElementId.getElement(elem.OwnerViewId) as View;
            }
            else
            {
                BrxUtil.getView(elem, Modules.kBrxBase_Project, ref view);
            }

            if (null == view)
            {
                return ResultStatus.kInvalidData;
            }

            OverrideGraphicSettings tempOverrideGraph = view.GetElementOverrides(elem.Id);

            // Cleared first, so a color from an earlier call can't survive when the view reports
            // no override.
            mProjColor = null;
            if (null != tempOverrideGraph)
            {
                Color tempColor = tempOverrideGraph.ProjectionLineColor;
                mProjColor = tempColor;

                // An invalid Color means no color override is set; storing null keeps
                // setParameters from applying it.
                if (null != tempColor && !tempColor.IsValid)
                {
                    mProjColor = null;
                }
            }


            this.mbIsHidden = elem.IsHidden(view);

            // With no override settings, the pattern id and weight keep whatever they held before.
            if (null != tempOverrideGraph)
            {
                mProjLinePatternId.setElement(tempOverrideGraph.ProjectionLinePatternId);
                mnProjLineWeight = tempOverrideGraph.ProjectionLineWeight;
            }

            return ResultStatus.kOk;
        }

        public virtual ResultStatus setParameters(BrxPersistencyContext context)
        {

            if (null == context)
            {
                return ResultStatus.kInvalidData;
            }

            Element elem = null;
            elem = context.Element;
            if (null == elem)
            {
                return ResultStatus.kInvalidData;
            }

            // The type is changed before the view is looked up, so it is applied even when the
            // call later fails with kInvalidData. An empty name, no BrxFamily in AdditionalData,
            // or a lookup that fails leaves the type unchanged.
            if (!String.IsNullOrEmpty(this.mTypeName))
            {
                BrxFamily family = context.AdditionalData as BrxFamily; 
                if (null != family)
	            {
                    ResultStatus res;
                    Element typeElem;

                    typeElem = null;
                    res = family.getFamilyTypeByName(this.mTypeName, ref typeElem);
	                if (ResultStatus.kOk == res && null != typeElem)
	                {
                        elem.ChangeTypeId(typeElem.Id);
	                }
	            }
            }

            View view = null;
            if (elem.OwnerViewId != null && elem.OwnerViewId != ElementId.InvalidElementId)
            {
                view = BrxElementId.getElement(elem.OwnerViewId) as View;
            }
            else
            {
                BrxUtil.getView(elem, Jalranix.BrxEnums.Modules.kBrxBase_Project, ref view);
            }

            if (null == view)
            {
                return ResultStatus.kInvalidData;
            }



            // Records whether a color or pattern went into the new overrides; together with the
            // weight, it decides whether any override is written.
            bool isModified = false;
            // A fresh OverrideGraphicSettings is built, so applying it replaces the element's
            // existing overrides in this view instead of merging with them.
            using (OverrideGraphicSettings tempOverrideGraph = new OverrideGraphicSettings())
            {
                Color color = mProjColor;
                if (null != color)
                {
                    tempOverrideGraph.SetProjectionLineColor(color);
                    isModified = true;
                }
            
                List<ElementId> ids = new List<ElementId>();
                ids.Add(elem.Id);
                // Visibility is set before the overrides and independently of them, so it is
                // restored even on the early return below.
                if (true == this.mbIsHidden)
                {
                    view.HideElements(ids);
                }
                else
                {
                    view.UnhideElements(ids);
                }

                Autodesk.Revit.DB.LinePatternElement lp = mProjLinePatternId.getElement() as Autodesk.Revit.DB.LinePatternElement;
                if (null != lp)
                {
                    tempOverrideGraph.SetProjectionLinePatternId(lp.Id);
	                isModified = true;
                }

                int lineWeight = mnProjLineWeight;
                // Example: no color, no pattern and weight 0 returns here and leaves the view's
                // current overrides untouched; weight 3 alone still writes overrides carrying only
                // that weight.
                if (lineWeight > 0)
                {
	                tempOverrideGraph.SetProjectionLineWeight(lineWeight);
                }
                else if (!isModified)
                {
                    return ResultStatus.kOk;
                }
            
                view.SetElementOverrides(elem.Id, tempOverrideGraph);
                return ResultStatus.kOk;
            }
        }

        #region Properties
        public BrxParametersData ParametersData
        {
            get
            {
                return mParametersData;
            }
            set
            {
                mParametersData = value;
            }
        }
        public XYZ Location
        {
            get
            {
                return mLocation;
            }
            set
            {
                mLocation = value;
            }
        }
        public String TypeName
        {
            get
            {
                return mTypeName;
            }
            set
            {
                mTypeName = value;
            }
        }
        public bool HasFamilyInstance
        {
            get
            {
                return mbHasFamilyInstance;
            }
            set
            {
                mbHasFamilyInstance = value;
            }
        }
        public object AdditionalData
        {
            get
            {
                return mAdditionalData;
            }
            set
            {
                mAdditionalData = value;
            }
        }

        //ReadOnly
        public BrxElementId OwnerViewId
        {
            get
            {
                return this.mOwnerViewId;
            }
        }
        #endregion

        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            // The finally block makes sure mOwnerViewId is disposed even if disposing
            // mProjLinePatternId throws.
            if (disposing)
            {
                try
                {
                    ((IDisposable)this.mProjLinePatternId).Dispose();
                }
                finally
                {
                    ((IDisposable)this.mOwnerViewId).Dispose();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
