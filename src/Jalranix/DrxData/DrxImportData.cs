/*
 * Captures how one Revit element appears in its view and writes that appearance back onto an
 * element. getParameters reads the element's type name, its projection line color, pattern and
 * weight overrides in its view, and whether it is hidden there. setParameters restores the type
 * through a DrxFamily passed in the context, applies the stored overrides and hides or unhides the
 * element. Both methods look elements up in the document of DrxContext.currentContext(), so that
 * context must hold the element's document. The remaining properties only carry data that callers
 * set and read.
 */
using System;
using System.Collections.Generic;

using DrxUtil = Jalranix.DrxUtils.DrxUtil;
using EnumDefs = Jalranix.DrxEnums;
using Context = Jalranix.DrxUtils.DrxContext;
using FileParamData = Jalranix.DrxData.DrxParametersData;
using DrxFamily = Jalranix.DrxUtils.DrxFamily;

using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using DBLinePattern = Autodesk.Revit.DB.LinePatternElement;
using Color = Autodesk.Revit.DB.Color;
using DBView = Autodesk.Revit.DB.View;
using OverrideSettings = Autodesk.Revit.DB.OverrideGraphicSettings;
using DBXYZ = Autodesk.Revit.DB.XYZ;

namespace Jalranix
{
    namespace DrxData
    {
        public class DrxImportData : IComparable, DrxIPersistency, IDisposable
        {
            private DrxParametersData mParametersData;
            private DBXYZ mLocation;
            private readonly DrxElementId mOwnerViewId = new DrxElementId();
            private bool mbHasFamilyInstance;
            private object mAdditionalData;

            private string mTypeName;
            private Color mProjColor;
            private bool mbIsHidden;
            private readonly DrxElementId mProjLinePatternId = new DrxElementId();
            private int mnProjLineWeight;

            /// <summary>
            /// Every comparison reports "less", even against itself, so instances never match one
            /// another in a sorted or searched collection.
            /// </summary>
            public virtual int CompareTo(object obj)
            {
                return -1;
            }

            public virtual EnumDefs.ResultStatus getParameters(DrxPersistencyContext context)
            {
                if (context == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                Element element = context.Element;
                if (element == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                // Fields are overwritten only when a value is found, so reading into a reused
                // instance keeps earlier values where the element has no type or no overrides.
                Element typeElement = null;
                if (element.GetTypeId() != null)
                    typeElement = Context.currentContext().document().GetElement(element.GetTypeId());
                if (typeElement != null)
                    mTypeName = typeElement.Name;

                DBView view = null;
                // An element owned by a view uses that view; for other elements the view comes
                // from DrxUtil.getView. Without a view the method returns kInvalidInput, with the
                // type name already recorded.
                if (element.OwnerViewId != null && element.OwnerViewId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    view = Context.currentContext().document().GetElement(element.OwnerViewId) as DBView;
                else
                    DrxUtil.getView(element, EnumDefs.Modules.kNone, ref view);

                if (view == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                OverrideSettings settings0 = view.GetElementOverrides(element.Id);
                if (settings0 != null)
                    mProjColor = settings0.ProjectionLineColor;
                // An invalid color is stored as null, which setParameters then skips.
                if (mProjColor != null)
                    if (mProjColor.IsValid == false)
                        mProjColor = null;
                // The hidden state is per view, so it is read from the same view whose overrides
                // are stored.
                mbIsHidden = element.IsHidden(view);
                DBLinePattern linePattern = null;
                if (settings0 != null)
                    linePattern = DrxElementId.getElement(settings0.ProjectionLinePatternId) as DBLinePattern;
                if (linePattern != null)
                    mProjLinePatternId.setElement(linePattern);
                if (settings0 != null)
                    mnProjLineWeight = settings0.ProjectionLineWeight;
                return EnumDefs.ResultStatus.kOk;
            }

            public virtual EnumDefs.ResultStatus setParameters(DrxPersistencyContext context)
            {
                if (context == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                Element element = context.Element;
                if (element == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                Element typeElement = null;
                // The type changes only when a name was stored and the context's AdditionalData is
                // a DrxFamily that finds a type by that name; otherwise the element keeps its type
                // and the method goes on. Changing the type and the view overrides needs an open
                // Revit transaction.
                if (string.IsNullOrEmpty(mTypeName) == false)
                {
                    DrxFamily family = context.AdditionalData as DrxFamily;
                    if (family != null)
                        if (family.getFamilyTypeByName(mTypeName, ref typeElement) == EnumDefs.ResultStatus.kOk)
                            if (typeElement != null)
                                element.ChangeTypeId(typeElement.Id);
                }

                DBView view = null;
                if (element.OwnerViewId != null && element.OwnerViewId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    view = Context.currentContext().document().GetElement(element.OwnerViewId) as DBView;
                else
                    DrxUtil.getView(element, EnumDefs.Modules.kNone, ref view);

                if (view == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                // Because this starts from fresh settings, only the stored projection color,
                // pattern and weight are set; SetElementOverrides replaces every other override
                // the element had in this view with defaults.
                OverrideSettings settings = new OverrideSettings();
                if (settings != null)
                {
                    Color color = mProjColor;
                    if (color != null)
                        settings.SetProjectionLineColor(color);

                    if(mProjLinePatternId.getElement() is DBLinePattern)
                        settings.SetProjectionLinePatternId(mProjLinePatternId.ElementId);

                    // A weight of zero or less is not applied, which leaves the projection line
                    // weight without an override.
                    int lineWeight = mnProjLineWeight;
                    if (lineWeight > 0)
                        settings.SetProjectionLineWeight(lineWeight);
                    view.SetElementOverrides(element.Id, settings);
                }

                // HideElements and UnhideElements take a collection, so the single id is wrapped
                // in a list.
                List<Autodesk.Revit.DB.ElementId> elementIds = new List<Autodesk.Revit.DB.ElementId>();
                elementIds.Add(element.Id);

                if(mbIsHidden == true)
                    view.HideElements(elementIds);
                else
                    view.UnhideElements(elementIds);

                return EnumDefs.ResultStatus.kOk;
            }

            public DrxParametersData ParametersData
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

            public DBXYZ Location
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

            public string TypeName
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

            /// <summary>
            /// This property is read-only: callers fill the returned DrxElementId in place, and
            /// neither getParameters nor setParameters uses it.
            /// </summary>
            public DrxElementId OwnerViewId
            {
                get
                {
                    return mOwnerViewId;
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                    try
                    {
                    }
                    finally
                    {
                        try
                        {
                            // The nested finally blocks make sure the owner view id is disposed
                            // even if disposing the pattern id throws.
                            mProjLinePatternId.Dispose();
                        }
                        finally
                        {
                            mOwnerViewId.Dispose();
                        }
                    }
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
