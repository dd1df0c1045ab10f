/*
 * Holds one roof layer for quantity take-off. Its material, subarea list, exterior and interior
 * surface, volume, ignore flag and quantity type live in data fields 0 to 6, and registerFields
 * adds their definitions to the fields manager. Each layer sits under a BrxRoofData parent,
 * reached through mParentData or ParentData. The layer reads the roof's Revit element, level and
 * integer array from it, and when the volume is edited it recalculates the roof and writes it back
 * to the dialog. Subareas are BrxRoofLayerSubareaData entries in field 1: copyFrom and update
 * point their ParentData back to this layer, and addSubareaNumerical appends new ones under a free
 * numbered name. Highlighting either forwards to the roof or builds geometry from the subareas,
 * merging their faces or uniting their solids, before the highlight context draws them.
 */
namespace Jalranix.BrxData;

using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Units = Jalranix.BrxEnums.Units;

/// <summary>
/// The fixed GUID gives the class a stable COM identity, in line with the one-byte boolean
/// marshalling used on its flags and on the getLayerName parameter.
/// </summary>
[Guid("C7E5C81D-B976-4F7B-89B3-A14E19277D4E")]
public class BrxRoofLayerData : BrxQuantityElementBaseData
{
    /// <summary>
    /// Data indices of the layer's own fields. kMaterial through kQuantityType equal the DataIndex
    /// values that registerFields assigns. The bare numbers passed to getFieldValue in this class
    /// are these same values, for example 1 for the subarea array and 2 and 3 for the surfaces.
    /// </summary>
    public enum EFields
    {
        kNone = -1,
        kMaterial = 0,
        kSubareas = 1,
        kExteriorSurface = 2,
        kInteriorSurface = 3,
        kVolume = 4,
        kIgnore = 5,
        kQuantityType = 6,
        kSize = 7,
        /// <summary>
        /// Takes the next implicit value, 8, one past kSize, which counts the seven data fields 0
        /// to 6.
        /// </summary>
        kVoidValue
    }

    /// <summary>
    /// kFirst begins at 7, the value of EFields.kSize, and kSize here is one more than that.
    /// </summary>
    public enum EFieldsDEU
    {
        kFirst = 7,
        kSize = 8
    }

    /// <summary>
    /// Layer number placed in every name getLayerName builds; getDataId also returns it when asked
    /// with context 2.
    /// </summary>
    protected int mnLayerIndex;

    /// <summary>
    /// Stored as a one-byte boolean. When set, getLayerName uses the original-group label and the
    /// construction text, and a whole highlight selects mOriginalPartElement instead of the roof's
    /// element.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    protected bool mbIsFromOriginalPart;

    /// <summary>
    /// Chooses the in-place label in getLayerName only when mbIsFromOriginalPart is false; an
    /// in-place layer never gets a function text appended to its name.
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    protected bool mbIsInPlace;

    /// <summary>
    /// Raw byte that is cast to Revit's MaterialFunctionAssignment before being turned into text;
    /// CompareTo compares the raw bytes of two layers.
    /// </summary>
    protected byte mLayerFunction;

    /// <summary>
    /// Construction text used as the function part of an original-part layer's name and as the
    /// result for general string index 493; getLayerName treats null as an empty string.
    /// </summary>
    protected string msPartConstruction;

    /// <summary>
    /// Readonly wrapper, so copyFrom changes its target through setElement instead of replacing it;
    /// Dispose releases it after the base class.
    /// </summary>
    protected readonly BrxElementId mOriginalPartElement = new BrxElementId();

    /// <summary>
    /// Prepared exterior faces. When this list is not empty, the exterior highlight hatches these
    /// faces directly and skips merging the subareas. copyFrom copies the list entries as
    /// references, so source and copy then share the same face objects.
    /// </summary>
    protected readonly List<BrxFaceData> mFacesExteriorSurface = new List<BrxFaceData>();

    /// <summary>
    /// Interior counterpart of mFacesExteriorSurface, used the same way by the interior highlight
    /// and shared by reference after copyFrom.
    /// </summary>
    protected readonly List<BrxFaceData> mFacesInteriorSurface = new List<BrxFaceData>();

    /// <summary>
    /// Fills the roof property group for this layer. The base class runs first. The layer name,
    /// with its function text, then becomes the value of the FieldElement property, and the hidden
    /// columns of the group are added last. It returns the status of setPropertyValue, or the base
    /// status when the group is absent.
    /// </summary>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
        ResultStatus resultStatus = base.setDataToDialog(context);
        // Any non-zero base status is returned at once, before the layer writes anything to the
        // dialog.
        if (resultStatus != 0)
        {
            return resultStatus;
        }

        using BrxPropertyParameters brxPropertyParameters = new BrxPropertyParameters();
        if (context == null)
        {
            return ResultStatus.kInvalidInput;
        }

        if (context.Properties == null)
        {
            return ResultStatus.kInvalidInput;
        }

        // The resource manager turns keys such as FieldElement into the localised property names
        // the group is searched by, so the lookup depends on the same module as the field
        // definitions.
        BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
        if (resourceManager == null)
        {
            return ResultStatus.kInvalidInput;
        }

        // When the context holds no roof group, the name is not written, but the hidden columns
        // are still added below.
        BrxPropertyArray propertyGroup = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiRoof");
        if (propertyGroup != null)
        {
            // No element is passed, so the function text for a layer that is not from the original
            // part is converted without one; true asks for the function part.
            string layerName = getLayerName(null, true);
            brxPropertyParameters.setStringValue(layerName, false, true, false);

            // When the FieldElement property exists, the current row moves to the index of its
            // last value: a property holding 3 values selects row 2 before the name is set.
            if (propertyGroup.get(resourceManager.getString("FieldElement")) is
                BrxPropertyBase brxPropertyBase)
            {
                context.Properties.setCurrentRowByIndex(brxPropertyBase.Values.size() - 1);
            }

            resultStatus =
                BrxPropertyBase.setPropertyValue(
                    resourceManager.getString("FieldElement"),
                    propertyGroup,
                    brxPropertyParameters);
        }

        // Uses the same five flags as createProperties, which creates the hidden properties that
        // this call fills; changing one without the other makes the two steps address different
        // columns.
        BrxInvisibleColumnsData dataInvisible = new BrxInvisibleColumnsData(true, false, false, true, true);
        addInvisiblePropertiesToDialog("FieldGroupBbiRoof", context, dataInvisible);
        return resultStatus;
    }

    /// <summary>
    /// Creates the dialog properties for a layer. It first checks that the context has a property
    /// array with a grid view, then lets the base class build its properties and passes on any
    /// failing status. Only after that are the hidden properties of the roof group created.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
        if (context == null)
        {
            return ResultStatus.kInvalidInput;
        }

        if (context.Properties == null)
        {
            return ResultStatus.kInvalidInput;
        }

        if (context.Properties.DataGridView == null)
        {
            return ResultStatus.kInvalidInput;
        }

        ResultStatus resultStatus = base.createProperties(context);
        if (resultStatus != 0)
        {
            return resultStatus;
        }

        BrxInvisibleColumnsData dataInvisible = new BrxInvisibleColumnsData(true, false, false, true, true);
        createInvisiblePropertiesToDialog("FieldGroupBbiRoof", context, dataInvisible);
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Compares this layer with another for the given context. Outside context 5, or when obj is
    /// not a roof layer, the base result is returned as it is. In context 5 the layers are checked
    /// in this order: surfaces, ignore flag, quantity type, plain name, function, material name,
    /// then subareas. The first difference returns the base result, and 0 comes back only when all
    /// of them match, so equal layers count as equal whatever the base comparison said.
    /// </summary>
    public override int CompareTo(object obj, int context)
    {
        int compareTo = base.CompareTo(obj, context);
        if (context != 5)
        {
            return compareTo;
        }

        if (obj is not BrxRoofLayerData other)
        {
            return compareTo;
        }

        // The same locals are reused for each field; every getFieldValue call overwrites the
        // previous value before the comparison.
        double value = 0.0;
        double value2 = 0.0;
        // Field 2 holds the exterior surface and field 3 the interior surface; both are compared
        // as doubles through BrxUtilDb.compare.
        base.getFieldValue(2, ref value);
        other.getFieldValue(2, ref value2);
        if (BrxUtilDb.compare(value, value2) != 0)
        {
            return compareTo;
        }

        base.getFieldValue(3, ref value);
        other.getFieldValue(3, ref value2);
        if (BrxUtilDb.compare(value, value2) != 0)
        {
            return compareTo;
        }

        bool ignore = false;
        bool ignore2 = false;
        base.getFieldValue(5, ref ignore);
        other.getFieldValue(5, ref ignore2);
        // The ignore flags are turned into 0 or 1 so the integer comparison can be used.
        if (BrxUtilDb.compare(ignore ? 1 : 0, ignore2 ? 1 : 0) != 0)
        {
            return compareTo;
        }

        int quantityType = 0;
        int quantityType2 = 0;
        base.getFieldValue(6, ref quantityType);
        other.getFieldValue(6, ref quantityType2);
        if (BrxUtilDb.compare(quantityType, quantityType2) != 0)
        {
            return compareTo;
        }

        // Names are built without the function, so here two layers differ only by group label or
        // by layer index, for example "label 1" against "label 2".
        string layerName = getLayerName(null, false);
        string layerName2 = other.getLayerName(null, false);
        if (BrxUtilDb.compare(layerName, layerName2) != 0)
        {
            return compareTo;
        }

        if (BrxUtilDb.compare(mLayerFunction, other.mLayerFunction) != 0)
        {
            return compareTo;
        }

        // Materials are compared by element name, not by id. An id that resolves to no element
        // counts as an empty name, so two layers with unresolvable materials match at this step.
        ElementId materialId = null;
        base.getFieldValue(0, ref materialId);
        BrxElementId brxElementId = new BrxElementId(materialId);
        Element element = brxElementId.getElement();
        if (element != null)
        {
            layerName = element.Name;
        }
        else
        {
            layerName = string.Empty;
        }

        // materialId is reused, so this layer's value is overwritten by the other layer's before
        // the second lookup.
        other.getFieldValue(0, ref materialId);
        BrxElementId brxElementId2 = new BrxElementId(materialId);
        element = brxElementId2.getElement();
        if (element != null)
        {
            layerName2 = element.Name;
        }
        else
        {
            layerName2 = string.Empty;
        }

        if (BrxUtilDb.compare(layerName, layerName2) != 0)
        {
            return compareTo;
        }

        BrxQuantityDataArray brxQuantityDataArray = null;
        BrxQuantityDataArray brxQuantityDataArray2 = null;
        base.getFieldValue(1, ref brxQuantityDataArray);
        other.getFieldValue(1, ref brxQuantityDataArray2);
        // When either layer has no subarea array, the result is -1 and not the base result.
        if (brxQuantityDataArray == null)
        {
            return -1;
        }

        if (brxQuantityDataArray2 == null)
        {
            return -1;
        }

        // Subarea counts must be equal before pairs are compared. Each pair at the same position
        // is compared with context 5; a pair where either entry is not a roof layer subarea is
        // passed over.
        if (BrxUtilDb.compare(brxQuantityDataArray.size(), brxQuantityDataArray2.size()) != 0)
        {
            return compareTo;
        }

        for (int i = 0; i < brxQuantityDataArray.size(); i++)
        {
            if (
                brxQuantityDataArray.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData
                && brxQuantityDataArray2.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData2
                && brxRoofLayerSubareaData.CompareTo(brxRoofLayerSubareaData2, 5) != 0)
            {
                return compareTo;
            }
        }

        return 0;
    }

    /// <summary>
    /// kNewInstance returns a bare object. Every other request asks the current standard manager to
    /// create data of the roof layer type, so the active standard decides the concrete object. Null
    /// comes back, after a debug message, when no manager is set or the created data is not a
    /// BrxRoofLayerData.
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
        if (newDataType == NewDataType.kNewInstance)
        {
            return new BrxRoofLayerData();
        }

        BrxIData data = null;
        BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
        if (standardManager == null)
        {
            BrxUtil.dbgMessage($"{nameof(BrxRoofLayerData)}::createInstance; standard manager not set!");
            return null;
        }

        standardManager.createData(ref data, DataType.kBbiBasicRoofLayerData);
        if (data is not BrxRoofLayerData wallLayerData)
        {
            BrxUtil.dbgMessage($"{nameof(BrxRoofLayerData)}::createInstance; failed!");
            return null;
        }

        return wallLayerData;
    }

    /// <summary>
    /// Copies another layer into this one. base.copyFrom runs for any obj, and the layer's own
    /// members follow only when obj is a roof layer. Afterwards, every roof layer subarea found in
    /// this layer's field 1 gets this layer as its ParentData, so those subareas point to the copy
    /// and not to the source.
    /// </summary>
    public override void copyFrom(object obj, int context)
    {
        BrxRoofLayerData brxRoofLayerData = obj as BrxRoofLayerData;
        base.copyFrom(obj, context);
        if (brxRoofLayerData != null)
        {
            mnLayerIndex = brxRoofLayerData.mnLayerIndex;
            mbIsFromOriginalPart = brxRoofLayerData.mbIsFromOriginalPart;
            mbIsInPlace = brxRoofLayerData.mbIsInPlace;
            mLayerFunction = brxRoofLayerData.mLayerFunction;
            msPartConstruction = brxRoofLayerData.msPartConstruction;
            // The wrapper field is readonly, so its target is taken over through setElement.
            mOriginalPartElement.setElement(brxRoofLayerData.mOriginalPartElement);
            mFacesExteriorSurface.Clear();
            mFacesExteriorSurface.AddRange(brxRoofLayerData.mFacesExteriorSurface);
            mFacesInteriorSurface.Clear();
            mFacesInteriorSurface.AddRange(brxRoofLayerData.mFacesInteriorSurface);
            BrxQuantityDataArray value = null;
            // Field 1 is read after base.copyFrom, so re-parenting reaches whatever subarea array
            // the layer holds at that point; a null array is skipped.
            base.getFieldValue(1, ref value);
            if (value != null)
            {
                for (int i = 0; i < value.size(); i++)
                {
                    if (value.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData)
                    {
                        brxRoofLayerSubareaData.ParentData = this;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Context 2 identifies a layer by its layer index; every other context uses mnId. Both are
    /// returned boxed as object.
    /// </summary>
    public override object getDataId(int context)
    {
        if (context == 2)
        {
            return mnLayerIndex;
        }

        return mnId;
    }

    /// <summary>
    /// Highlights the layer according to the context's HighlightMethod. Methods aimed at the parent
    /// go straight to the roof. In face-count mode the method only adds up subarea face counts.
    /// With HighlightElements set it selects the whole element, hatches exterior or interior faces,
    /// or unites subarea solids, then highlights the subareas and the roof with the method cleared.
    /// Area isolation and the base highlight follow, except after a whole highlight.
    /// </summary>
    public override ResultStatus highlight(object obj)
    {
        BrxHighlightContext brxHighlightContext = obj as BrxHighlightContext;
        using CurveArray curveArray = new CurveArray();
        // Cleared only by the whole-element branch, which collects element ids itself and must not
        // be followed by the base highlight.
        bool performDefaultHighlight = true;
        if (brxHighlightContext == null)
        {
            return ResultStatus.kInvalidInput;
        }

        // Parent methods hand the same context object to the parent roof and return kOk. Without a
        // roof parent nothing is highlighted, and in neither case is the base highlight called.
        if (brxHighlightContext.HighlightMethod is HighlightMethod.kHighlightParentExteriorSurface
            or HighlightMethod.kHighlightParentInteriorSurface
            or HighlightMethod.kHighlightParentVolume
            or HighlightMethod.kHighlightParentWhole
            or HighlightMethod.kHighlightParentArea)
        {
            if (mParentData is BrxRoofData brxRoofData3)
            {
                brxRoofData3.highlight(obj);
            }

            return ResultStatus.kOk;
        }

        // Counting pass: the exterior or interior face counts of all subareas are added to
        // TotalCountOfFacesForHighlight, for example subareas with 3 and 2 faces raise it by 5.
        // Any other method adds nothing. The base highlight then runs and the method returns
        // without drawing anything itself.
        if (brxHighlightContext.CountFacesForHighlightEnabled)
        {
            if (brxHighlightContext.HighlightMethod == HighlightMethod.kExteriorSurface)
            {
                BrxQuantityDataArray value = null;
                base.getFieldValue(1, ref value);
                if (value != null)
                {
                    for (int i = 0; i < value.size(); i++)
                    {
                        if (value.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData)
                        {
                            brxHighlightContext.TotalCountOfFacesForHighlight =
                                brxRoofLayerSubareaData.FacesExteriorSurface.Count +
                                brxHighlightContext.TotalCountOfFacesForHighlight;
                        }
                    }
                }
            }

            if (brxHighlightContext.HighlightMethod == HighlightMethod.kInteriorSurface)
            {
                BrxQuantityDataArray value = null;
                base.getFieldValue(1, ref value);
                if (value != null)
                {
                    for (int j = 0; j < value.size(); j++)
                    {
                        if (value.getAt(j) is BrxRoofLayerSubareaData brxRoofLayerSubareaData2)
                        {
                            brxHighlightContext.TotalCountOfFacesForHighlight =
                                brxRoofLayerSubareaData2.FacesInteriorSurface.Count +
                                brxHighlightContext.TotalCountOfFacesForHighlight;
                        }
                    }
                }
            }

            base.highlight(obj);
            return ResultStatus.kOk;
        }

        if (brxHighlightContext.HighlightElements)
        {
            BrxBuildingBookOptionsData buildingBookOptionsData =
                BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
            if (buildingBookOptionsData != null)
            {
                _ = buildingBookOptionsData.CurrentStandard;
            }

            // Whole element: an original-part layer adds its own part element id, any other layer
            // adds its roof's element id, and the base highlight is turned off for the end of the
            // method.
            if (brxHighlightContext.HighlightMethod == HighlightMethod.kHighlightWhole)
            {
                performDefaultHighlight = false;
                if (mbIsFromOriginalPart)
                {
                    brxHighlightContext.ElementIds.add(mOriginalPartElement.ElementId);
                }
                else if (mParentData is BrxRoofData brxRoofData)
                {
                    brxHighlightContext.ElementIds.add(brxRoofData.ElementId.ElementId);
                }
            }
            else if (brxHighlightContext.HighlightMethod == HighlightMethod.kExteriorSurface)
            {
                // Exterior faces need at least one subarea. Faces prepared on the layer are
                // hatched as they are; without them the subareas' exterior faces are first merged
                // into the inherited Faces array.
                BrxQuantityDataArray subareas = null;
                base.getFieldValue(1, ref subareas);
                if (subareas != null && subareas.size() > 0)
                {
                    if (FacesExteriorSurface.Count != 0)
                    {
                        foreach (BrxFaceData brxFaceData in FacesExteriorSurface)
                        {
                            brxFaceData.generateHashLines(brxHighlightContext, curveArray);
                            brxHighlightContext.addCurves(curveArray, 1);
                        }
                    }
                    else
                    {
                        // New face objects filled by copyFrom from the first subarea's exterior
                        // faces form the merge target. The first subarea is used whatever its
                        // field 8 flag says, and Faces is created on first use and emptied before
                        // the copy.
                        BrxRoofLayerSubareaData firstSubarea = subareas.getAt(0) as BrxRoofLayerSubareaData;
                        if (Faces == null)
                        {
                            Faces = new BrxFaceDataArray();
                        }

                        Faces.Clear();
                        foreach (BrxFaceData face in firstSubarea.FacesExteriorSurface)
                        {
                            BrxFaceData faceCopy = new BrxFaceData();
                            faceCopy.copyFrom(face);
                            Faces.Add(faceCopy);
                        }

                        // Set as soon as one later subarea takes part; only then are overlapping
                        // segments cut from the merged loops.
                        bool facesMerged = false;
                        for (int i = 1; i < subareas.size(); i++)
                        {
                            if (subareas.getAt(i) is not BrxRoofLayerSubareaData subarea)
                            {
                                continue;
                            }

                            // Subarea field 8 is read as a boolean. Subareas where it is true, or
                            // whose exterior face list is null, add nothing.
                            bool ignored = false;
                            subarea.getFieldValue(8, ref ignored);
                            if (ignored || subarea.FacesExteriorSurface == null)
                            {
                                continue;
                            }

                            facesMerged = true;
                            foreach (BrxFaceData item in subarea.FacesExteriorSurface)
                            {
                                using BrxPlane itemPlane = new BrxPlane();
                                using BrxPlane facePlane = new BrxPlane();
                                // A face is matched by its curve. For a line, both faces must give
                                // an equal plane through the curve's first end point, whose normal
                                // is the line direction crossed with the face normal. An edge
                                // along X on a face with normal +Z gives normal (0,-1,0), so two
                                // such edges at y = 5 give the same plane. For an arc, radii must
                                // be equal, the normals parallel or opposite, and the centre
                                // offset along that normal.
                                Arc itemArc = null;
                                bool isLine = item.Curve != null && item.Curve.GetType() == typeof(Line);
                                bool isArc = item.Curve != null && item.Curve.GetType() == typeof(Arc);
                                if (isLine)
                                {
                                    itemPlane.set(
                                        (item.Curve as Line).Direction.CrossProduct(item.Normal),
                                        item.Curve.GetEndPoint(0));
                                }

                                if (isArc)
                                {
                                    itemArc = item.Curve as Arc;
                                }

                                // Only target faces whose Info is 1 can match. When the item's
                                // curve is neither a Line nor an Arc, or is null, no test runs and
                                // every such face matches. A target face with a null curve also
                                // passes the test.
                                List<int> matchingFaces = new List<int>();
                                for (int j = 0; j < Faces.Count; j++)
                                {
                                    BrxFaceData face = Faces[j];
                                    if (face.Info != 1)
                                    {
                                        continue;
                                    }

                                    if (isLine && face.Curve != null)
                                    {
                                        if (face.Curve is not Line)
                                        {
                                            continue;
                                        }
                                        facePlane.set(
                                            (face.Curve as Line).Direction.CrossProduct(face.Normal),
                                            face.Curve.GetEndPoint(0));
                                        if (!itemPlane.IsEqualTo(facePlane))
                                        {
                                            continue;
                                        }
                                    }

                                    if (isArc && face.Curve != null)
                                    {
                                        Arc faceArc = face.Curve as Arc;
                                        if (faceArc == null)
                                        {
                                            continue;
                                        }
                                        if (
                                            BrxUtilDb.compare(itemArc.Radius, faceArc.Radius) != CompareStatus.kEquals ||
                                            (BrxUtil.compare(itemArc.Normal, faceArc.Normal) != CompareStatus.kEquals &&
                                             BrxUtil.compare(itemArc.Normal, -faceArc.Normal) != CompareStatus.kEquals) ||
                                            (BrxUtil.compare((itemArc.Center - faceArc.Center).Normalize(), itemArc.Normal) !=
                                             CompareStatus.kEquals &&
                                             BrxUtil.compare((itemArc.Center - faceArc.Center).Normalize(), -itemArc.Normal) !=
                                             CompareStatus.kEquals))
                                        {
                                            continue;
                                        }
                                    }

                                    matchingFaces.Add(j);
                                }

                                // The item's loops are cloned and added only to the first matching
                                // face; later matches are left alone, and an item with no match
                                // adds nothing.
                                if (matchingFaces.Count > 0)
                                {
                                    BrxFaceData matchingFace = Faces[matchingFaces[0]];
                                    foreach (BrxLoop loop in item.Loops)
                                    {
                                        CurveArray clonedCurves = new CurveArray();
                                        BrxGeometryUtils.cloneCurves(loop.CurveArray, clonedCurves);
                                        matchingFace.Loops.Add(new BrxLoop(clonedCurves));
                                    }
                                }
                            }
                        }

                        // For each Info 1 face, the curve arrays of all its loops, merged ones
                        // included, are collected into one array and handed together to
                        // cutOverlapingSegmentsFromCurvesOfLoops.
                        if (facesMerged)
                        {
                            foreach (BrxFaceData face in Faces)
                            {
                                if (face.Info != 1)
                                {
                                    continue;
                                }

                                using CurveArrArray curves = new CurveArrArray();
                                foreach (BrxLoop loop in face.Loops)
                                {
                                    curves.Append(loop.CurveArray);
                                }

                                BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(curves);
                            }
                        }

                        // Every face in Faces is hatched, whatever its Info. The array is emptied
                        // afterwards so the merged copies do not stay on the layer.
                        foreach (BrxFaceData face in Faces)
                        {
                            face.generateHashLines(brxHighlightContext, curveArray);
                            brxHighlightContext.addCurves(curveArray, 1);
                        }

                        Faces.Clear();
                    }
                }
            }
            else if (brxHighlightContext.HighlightMethod == HighlightMethod.kInteriorSurface)
            {
                // Interior faces follow the same steps as the exterior branch, using the prepared
                // interior list or the subareas' interior face lists.
                BrxQuantityDataArray subareas = null;
                base.getFieldValue(1, ref subareas);
                if (subareas != null && subareas.size() > 0)
                {
                    if (FacesInteriorSurface.Count != 0)
                    {
                        foreach (BrxFaceData brxFaceData in FacesInteriorSurface)
                        {
                            brxFaceData.generateHashLines(brxHighlightContext, curveArray);
                            brxHighlightContext.addCurves(curveArray, 1);
                        }
                    }
                    else
                    {
                        // The first subarea's interior faces are copied into Faces as the merge
                        // target, whatever its field 8 flag says.
                        BrxRoofLayerSubareaData firstSubarea = subareas.getAt(0) as BrxRoofLayerSubareaData;
                        if (Faces == null)
                        {
                            Faces = new BrxFaceDataArray();
                        }

                        Faces.Clear();
                        foreach (BrxFaceData face in firstSubarea.FacesInteriorSurface)
                        {
                            BrxFaceData faceCopy = new BrxFaceData();
                            faceCopy.copyFrom(face);
                            Faces.Add(faceCopy);
                        }

                        bool facesMerged = false;
                        for (int i = 1; i < subareas.size(); i++)
                        {
                            if (subareas.getAt(i) is not BrxRoofLayerSubareaData subarea)
                            {
                                continue;
                            }

                            // Subareas whose field 8 flag is true, or whose interior face list is
                            // null, are skipped, as in the exterior branch.
                            bool ignored = false;
                            subarea.getFieldValue(8, ref ignored);
                            if (ignored || subarea.FacesInteriorSurface == null)
                            {
                                continue;
                            }

                            facesMerged = true;
                            foreach (BrxFaceData item in subarea.FacesInteriorSurface)
                            {
                                using BrxPlane itemPlane = new BrxPlane();
                                using BrxPlane facePlane = new BrxPlane();
                                Arc itemArc = null;
                                bool isLine = item.Curve != null && item.Curve.GetType() == typeof(Line);
                                bool isArc = item.Curve != null && item.Curve.GetType() == typeof(Arc);
                                if (isLine)
                                {
                                    itemPlane.set(
                                        (item.Curve as Line).Direction.CrossProduct(item.Normal),
                                        item.Curve.GetEndPoint(0));
                                }

                                if (isArc)
                                {
                                    itemArc = item.Curve as Arc;
                                }

                                List<int> matchingFaces = new List<int>();
                                for (int j = 0; j < Faces.Count; j++)
                                {
                                    BrxFaceData face = Faces[j];
                                    if (face.Info != 1)
                                    {
                                        continue;
                                    }

                                    if (isLine && face.Curve != null)
                                    {
                                        if (face.Curve is not Line)
                                        {
                                            continue;
                                        }
                                        facePlane.set(
                                            (face.Curve as Line).Direction.CrossProduct(face.Normal),
                                            face.Curve.GetEndPoint(0));
                                        if (!itemPlane.IsEqualTo(facePlane))
                                        {
                                            continue;
                                        }
                                    }

                                    if (isArc && face.Curve != null)
                                    {
                                        Arc faceArc = face.Curve as Arc;
                                        if (faceArc == null)
                                        {
                                            continue;
                                        }
                                        if (
                                            BrxUtilDb.compare(itemArc.Radius, faceArc.Radius) != CompareStatus.kEquals ||
                                            (BrxUtil.compare(itemArc.Normal, faceArc.Normal) != CompareStatus.kEquals &&
                                             BrxUtil.compare(itemArc.Normal, -faceArc.Normal) != CompareStatus.kEquals) ||
                                            (BrxUtil.compare((itemArc.Center - faceArc.Center).Normalize(), itemArc.Normal) !=
                                             CompareStatus.kEquals &&
                                             BrxUtil.compare((itemArc.Center - faceArc.Center).Normalize(), -itemArc.Normal) !=
                                             CompareStatus.kEquals))
                                        {
                                            continue;
                                        }
                                    }

                                    matchingFaces.Add(j);
                                }

                                // Cloned loops go to the first matching interior face only.
                                if (matchingFaces.Count > 0)
                                {
                                    BrxFaceData matchingFace = Faces[matchingFaces[0]];
                                    foreach (BrxLoop loop in item.Loops)
                                    {
                                        CurveArray clonedCurves = new CurveArray();
                                        BrxGeometryUtils.cloneCurves(loop.CurveArray, clonedCurves);
                                        matchingFace.Loops.Add(new BrxLoop(clonedCurves));
                                    }
                                }
                            }
                        }

                        if (facesMerged)
                        {
                            foreach (BrxFaceData face in Faces)
                            {
                                if (face.Info != 1)
                                {
                                    continue;
                                }

                                using CurveArrArray curves = new CurveArrArray();
                                foreach (BrxLoop loop in face.Loops)
                                {
                                    curves.Append(loop.CurveArray);
                                }

                                BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(curves);
                            }
                        }

                        // All merged interior faces are hatched, then Faces is emptied.
                        foreach (BrxFaceData face in Faces)
                        {
                            face.generateHashLines(brxHighlightContext, curveArray);
                            brxHighlightContext.addCurves(curveArray, 1);
                        }

                        Faces.Clear();
                    }
                }
            }
            else if (brxHighlightContext.HighlightMethod == HighlightMethod.kVolume)
            {
                // Volume: a new BrxSolid takes the first subarea's first solid by assignment. Then
                // every solid of each later subarea whose field 8 flag is false is united into it.
                // When the first subarea has no solids, nothing is built and Solids keeps its
                // earlier content.
                BrxQuantityDataArray value = null;
                base.getFieldValue(1, ref value);
                if (value != null)
                {
                    BrxRoofLayerSubareaData firstSubarea = value.getAt(0) as BrxRoofLayerSubareaData;
                    if (firstSubarea.SolidSolids.Count > 0)
                    {
                        BrxSolid brxSolid = new BrxSolid();
                        brxSolid.op_Assign(firstSubarea.SolidSolids[0]);
                        for (int i = 1; i < value.size(); i++)
                        {
                            if (value.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData2)
                            {
                                bool ignored = false;
                                brxRoofLayerSubareaData2.getFieldValue(8, ref ignored);
                                if (ignored)
                                {
                                    continue;
                                }

                                foreach (BrxSolid item3 in brxRoofLayerSubareaData2.SolidSolids)
                                {
                                    brxSolid.boolOper2(item3, BrxBoolOperType.kBoolOperUnite);
                                }
                            }
                        }

                        // The united solid is stored as the only geometry in Solids, which is
                        // created on first use and emptied first.
                        if (Solids == null)
                        {
                            Solids = new BrxFaceDataArray();
                        }

                        Solids.Clear();
                        Solids.setGeometry(brxSolid);
                    }
                }
            }

            // For every method except whole, the subareas are highlighted with the method set to
            // kUndefined and isolation off. Both values are then restored, because the roof step,
            // the isolation check and the base highlight below read them from the same context.
            if (brxHighlightContext.HighlightMethod !=
                HighlightMethod.kHighlightWhole)
            {
                HighlightMethod highlightMethod = brxHighlightContext.HighlightMethod;
                brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
                bool isolateElements = brxHighlightContext.IsolateElements;
                brxHighlightContext.IsolateElements = false;
                BrxQuantityDataArray value = null;
                base.getFieldValue(1, ref value);
                brxHighlightContext.highlightQuantityDataArray(value, false, false);
                brxHighlightContext.HighlightMethod = highlightMethod;
                brxHighlightContext.IsolateElements = isolateElements;
                // The roof is highlighted the same way, with method and isolation cleared and then
                // restored, but only when the restored method is not kUndefined.
                if (brxHighlightContext.HighlightMethod != HighlightMethod.kUndefined &&
                    mParentData is BrxRoofData brxRoofData2)
                {
                    highlightMethod = brxHighlightContext.HighlightMethod;
                    brxHighlightContext.HighlightMethod = HighlightMethod.kUndefined;
                    isolateElements = brxHighlightContext.IsolateElements;
                    brxHighlightContext.IsolateElements = false;
                    brxRoofData2.highlight(brxHighlightContext);
                    brxHighlightContext.HighlightMethod = highlightMethod;
                    brxHighlightContext.IsolateElements = isolateElements;
                }
            }
        }

        // Area isolation: the subareas are highlighted with true as the second argument. The roof
        // is then highlighted with HighlightElements turned off, and that flag is restored
        // afterwards.
        if (brxHighlightContext.IsolateElements && brxHighlightContext.HighlightIsolateMethod ==
            HighlightIsolateMethod.kHighlightAreaIsolate)
        {
            BrxQuantityDataArray value = null;
            base.getFieldValue(1, ref value);
            brxHighlightContext.highlightQuantityDataArray(value, true, false);
            if (mParentData is BrxRoofData brxRoofData)
            {
                bool highlightElements = brxHighlightContext.HighlightElements;
                brxHighlightContext.HighlightElements = false;
                brxRoofData.highlight(brxHighlightContext);
                brxHighlightContext.HighlightElements = highlightElements;
            }
        }

        // A whole-element highlight ends here; every other path ends with the base highlight.
        if (!performDefaultHighlight)
        {
            return ResultStatus.kOk;
        }

        base.highlight(obj);
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Reacts to an edited property after a successful base call. Only a change of the volume field
    /// in one of the two roof-layer dialogs has an effect. The extended dialog first reads its
    /// values into the layer, then the roof recalculates all field values and writes itself to the
    /// dialog. A null context or property leaves everything unchanged and returns kOk.
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
        ResultStatus resultStatus = base.onPropertyModified(propertyModified, context);
        if (resultStatus != 0)
        {
            return resultStatus;
        }

        if (context != null)
        {
            if (propertyModified == null)
            {
                return ResultStatus.kOk;
            }

            if (context.Type is PropertiesContextType.kPropertiesContextRoofLayersDialog
                    or PropertiesContextType.kPropertiesContextRoofLayersDialogExt)
            {
                if (propertyModified.DataField == Fields.kBbiRoofLayerVolume)
                {
                    if (context.Type == PropertiesContextType.kPropertiesContextRoofLayersDialogExt)
                    {
                        getDataFromDialog(context);
                    }

                    if (base.ParentData is BrxRoofData data)
                    {
                        data.process(ProcessType.kCalculateAllFieldValues, null);
                        BrxPropertyArrayArray properties = context.Properties;
                        if (properties == null)
                        {
                            return ResultStatus.kInvalidInput;
                        }

                        // The roof's own row, found through its id from getDataId(-1), is made
                        // current for the write, and the row the user was on is selected again
                        // afterwards.
                        int currentRow = properties.CurrentRow;
                        properties.setCurrentRowById(data.getDataId(-1));
                        // The context type is switched to the object-oriented kind so the roof
                        // fills its own properties and not the roof-layer dialog's.
                        context.Type = PropertiesContextType.kObjectOrientedPropertiesContext;
                        data.setDataToDialog(context);
                        properties.setCurrentRowByIndex(currentRow);
                    }
                }
            }
        }

        return ResultStatus.kOk;
    }

    /// <summary>
    /// A priority query only reports kLayerData and returns. Any other call registers a quantity
    /// configuration that lists the seven layer fields for the international standard, and then
    /// adds the field definitions through registerFields.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
        if (registerContextData is { Type: BrxRegisterContextData.EType.kGetRegistrationPriority })
        {
            registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
            return;
        }

        Jalranix.CyvivikData.CyvivikQuantityConfigurationData brxQuantityConfigurationData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
        if (brxQuantityConfigurationData != null)
        {
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerMaterial);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerSubareas);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerExteriorSurface);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerInteriorSurface);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerVolume);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerIgnore);
            brxQuantityConfigurationData.addField(BuildingBookStandard.kInternational,
                Fields.kBbiRoofLayerQuantityType);
        }

        registerData(registerContextData, brxQuantityConfigurationData);
        registerFields();
    }

    /// <summary>
    /// Handles the processing requests a layer answers. kCalculateAllFieldValues recalculates the
    /// layer's own fields in the base class. kSetSubareaNumericalDataById marks the context as
    /// found before the base class runs, so context must not be null there. Countable queries
    /// always answer 1. Other request types fall through to kOk.
    /// </summary>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
        if (processType == ProcessType.kCalculateAllFieldValues)
        {
            base.calculateAllFieldValues(null, null);
        }
        else if (processType == ProcessType.kSetSubareaNumericalDataById)
        {
            context.FoundData = true;
            base.process(ProcessType.kSetSubareaNumericalDataById, context);
        }
        else
        {
            if (processType == ProcessType.kFieldIsCountable)
            {
                context.IntValue = 1;
                return ResultStatus.kOk;
            }

            if (processType == ProcessType.kFieldIsValueModifiable)
            {
                // Exterior surface, interior surface and volume are reported as modifiable by
                // setting IntValue to 1; every other field is decided by the base class.
                if (context.FieldDefinitionData.DataField is not (Fields.kBbiRoofLayerExteriorSurface
                        or Fields.kBbiRoofLayerInteriorSurface or Fields.kBbiRoofLayerVolume))
                {
                    return base.process(ProcessType.kFieldIsValueModifiable, context);
                }

                context.IntValue = 1;
            }
            else if (processType == ProcessType.kFieldIsQuantityTypeModifiable)
            {
                // Quantity type 5 is the value addSubareaNumerical writes into a subarea's field
                // 9. For it, a roof parent whose element cannot be resolved, or that is not valid,
                // gives kIsNoQuantityTypeModifiable; every other case gives kOk. Other types go to
                // the base class.
                if (context.IntValue != 5)
                {
                    return base.process(ProcessType.kFieldIsQuantityTypeModifiable, context);
                }

                if (base.ParentData is BrxRoofData data &&
                    (data.ElementId.getElement() == null || !data.IsValid))
                {
                    return ResultStatus.kIsNoQuantityTypeModifiable;
                }
            }
        }

        return ResultStatus.kOk;
    }

    /// <summary>
    /// The same data type that createNew requests from the standard manager and that registerFields
    /// attaches the field group to.
    /// </summary>
    public override DataType getDataType()
    {
        return DataType.kBbiBasicRoofLayerData;
    }

    /// <summary>
    /// Index 493 yields the construction text. When that text is null or empty, it yields the layer
    /// function converted with the roof's element instead. When neither is available, sValue stays
    /// empty; other indices leave sValue untouched.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
        if (nIndex == 493)
        {
            sValue = "";
            if (!string.IsNullOrEmpty(PartConstruction))
            {
                sValue = PartConstruction;
            }
            else if (mParentData is BrxRoofData data &&
                     data.ElementId.getElement() is Element eElement)
            {
                BrxUtil.convertMaterialFunctionToString(eElement, (MaterialFunctionAssignment)LayerFunction, ref sValue);
            }
        }

        return ResultStatus.kNotSet;
    }

    /// <summary>
    /// Index 485 exposes the subarea array of field 1; other indices give kNotSet.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
        if (nIndex == 485)
        {
            return base.getFieldValueExt(1, ref arr);
        }

        return ResultStatus.kNotSet;
    }

    /// <summary>
    /// Indices 478, 479 and 480 read fields 2, 3 and 4, the two surfaces and the volume. Indices
    /// 502 to 506 hold no stored value and report kValueCalculateOnDemand; any other index gives
    /// kNotSet.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
        if (nIndex == 478)
        {
            return base.getFieldValueExt(2, ref dValue);
        }

        if (nIndex == 479)
        {
            return base.getFieldValueExt(3, ref dValue);
        }

        if (nIndex == 480)
        {
            return base.getFieldValueExt(4, ref dValue);
        }

        switch (nIndex)
        {
            case 502:
            case 503:
            case 504:
            case 505:
            case 506:
                return ResultStatus.kValueCalculateOnDemand;
            default:
                return ResultStatus.kNotSet;
        }
    }

    /// <summary>
    /// Index 484 reads the ignore flag of field 5. Index 494 reports whether the layer has more
    /// than one subarea: 0 or 1 entries give false and 2 give true. With no array it returns
    /// kInvalidInput with false.
    /// </summary>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
        BrxQuantityDataArray value = null;
        if (nIndex == 484)
        {
            return base.getFieldValueExt(5, ref bValue);
        }

        if (nIndex == 494)
        {
            bValue = false;
            value = null;
            base.getFieldValue(1, ref value);
            if (value == null)
            {
                return ResultStatus.kInvalidInput;
            }

            bValue = ((value.size() <= 1) ? false : true);
            return ResultStatus.kOk;
        }

        return ResultStatus.kNotSet;
    }

    /// <summary>
    /// Creates a user-defined subarea and appends it to field 1. It needs a roof parent with an
    /// integer array in its field 6, a building above that roof, and an existing subarea array;
    /// each missing piece returns kInvalidInput. Both out values are set to null first, so a
    /// failure before creation leaves them null.
    /// </summary>
    public ResultStatus addSubareaNumerical(ref BrxRoofLayerSubareaData wallLayerSubareaData,
        ref BrxBbiQuantityIdData quantityIdData)
    {
        BrxQuantityDataArray value = null;
        BrxIntArray value2 = null;
        wallLayerSubareaData = null;
        quantityIdData = null;
        if (mParentData is not BrxRoofData data)
        {
            return ResultStatus.kInvalidInput;
        }

        data.getFieldValue(6, ref value2);
        if (value2 == null)
        {
            return ResultStatus.kInvalidInput;
        }

        if (data.ParentData is not BrxBuildingData brxBuildingData)
        {
            return ResultStatus.kInvalidInput;
        }

        // indexValue starts as the status of this read and is replaced only when the roof's
        // element exists and a quantity id is requested.
        ResultStatus indexValue = base.getFieldValue(1, ref value);
        if (value == null)
        {
            return ResultStatus.kInvalidInput;
        }

        BrxRoofLayerSubareaData brxRoofLayerSubareaData = BrxRoofLayerSubareaData.createInstance();
        wallLayerSubareaData = brxRoofLayerSubareaData;
        if (brxRoofLayerSubareaData == null)
        {
            return ResultStatus.kInvalidInput;
        }

        brxRoofLayerSubareaData.ParentData = this;
        if (wallLayerSubareaData == null)
        {
            return ResultStatus.kInvalidInput;
        }

        // The new subarea's Id is taken from the building's NextDataID.
        wallLayerSubareaData.Id = brxBuildingData.NextDataID;
        // The name is the user-area prefix with the lowest free number, for example number 3 when
        // numbers 1 and 2 are taken.
        string userAreaName = getUserAreaName(value);
        BrxIntArray brxIntArray = new BrxIntArray();
        // -1 is stored when no quantity id is obtained, for example when the roof's element cannot
        // be resolved.
        int value4 = -1;
        Element element = data.ElementId.getElement();
        if (element != null)
        {
            Level level2 = null;
            BrxUtil.getLevel(element, ref level2);
            // The quantity id is created from the roof's element and the level getLevel returns
            // for it.
            indexValue = BrxBbiQuantityIdManager.instance()
                .createQuantityId(element, level2, ref quantityIdData);
        }

        if (indexValue == ResultStatus.kOk)
        {
            BrxBbiQuantityIdData brxBbiQuantityIdData = quantityIdData;
            if (brxBbiQuantityIdData != null)
            {
                value4 = brxBbiQuantityIdData.Id;
            }
        }

        // The id goes into field 7 as a one-element array; update later reads its first entry to
        // mark that quantity id as existing.
        brxIntArray.Add(value4);
        // Initial field values: 1 holds the name, 3 to 6 start at zero, 8, the flag the highlight
        // treats as ignore, is false, 9 is 5, the type update and process single out, and 10
        // receives the roof's field 6 array.
        wallLayerSubareaData.setFieldValue(0, 1);
        wallLayerSubareaData.setFieldValue(1, userAreaName);
        wallLayerSubareaData.setFieldValue(2, false);
        wallLayerSubareaData.setFieldValue(3, 0.0);
        wallLayerSubareaData.setFieldValue(4, 0.0);
        wallLayerSubareaData.setFieldValue(5, 0.0);
        wallLayerSubareaData.setFieldValue(6, 0.0);
        wallLayerSubareaData.setFieldValue(7, brxIntArray);
        wallLayerSubareaData.setFieldValue(8, false);
        wallLayerSubareaData.setFieldValue(9, 5);
        wallLayerSubareaData.setFieldValue(10, value2);
        _ = BrxBuildingBookInternationalizationManager.instance()
            .BuildingBookOptionsData.CurrentStandard;
        // The subarea is appended only after all its fields are set.
        value.add(wallLayerSubareaData);
        return ResultStatus.kOk;
    }

    /// <summary>
    /// Adds the roof layer field group and one definition per data field to the fields manager. The
    /// group is named FieldGroupBbiRoofLayer, with index 1 and one tree level. Each definition
    /// points to that group, gets a localised name key, a DataIndex equal to its EFields value, and
    /// a UiIndex giving its column. The status of the last registration call is returned.
    /// </summary>
    public static ResultStatus registerFields()
    {
        ResultStatus resultStatus = ResultStatus.kOk;
        BrxFieldsManager brxFieldsManager = BrxFieldsManager.instance();
        BrxStringResource brxStringResource;

        // Enum handler that lets the quantity type field show its integer as an enum item.
        BrxBuildingPartTypeEnumHandleData enumHandleData =
            new BrxBuildingPartTypeEnumHandleData();
        brxStringResource = new BrxStringResource();
        if (brxStringResource == null)
        {
            return ResultStatus.kInvalidInput;
        }

        // Localised text that the volume field shows when it has no value.
        brxStringResource.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);
        if (brxFieldsManager == null)
        {
            return ResultStatus.kInvalidInput;
        }

        BrxFieldDefinitionGroupData brxFieldDefinitionGroupData = new BrxFieldDefinitionGroupData();
        if (brxFieldDefinitionGroupData != null)
        {
            brxFieldDefinitionGroupData.Name.set("FieldGroupBbiRoofLayer", false, Modules.kNone, Culture.kInvalid);
            brxFieldDefinitionGroupData.Index = 1;
            brxFieldDefinitionGroupData.TreeLevels = 1;
            resultStatus = brxFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiBasicRoofLayer,
                DataType.kBbiBasicRoofLayerData, brxFieldDefinitionGroupData);
            BrxFieldDefinitionDataElementId brxFieldDefinitionDataElementId =
                new BrxFieldDefinitionDataElementId();
            if (brxFieldDefinitionDataElementId != null)
            {
                // Material field: data index 0, an element id shown as text, editable yet
                // read-only in the UI, at column 4.
                brxFieldDefinitionDataElementId.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataElementId.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataElementId.UiIndex = 4;
                brxFieldDefinitionDataElementId.DataIndex = 0;
                brxFieldDefinitionDataElementId.UiEditable = true;
                brxFieldDefinitionDataElementId.UiReadOnly = true;
                brxFieldDefinitionDataElementId.UiFormatType =
                    BrxFieldDefinitionDataElementId.EFormatType.kString;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerMaterial,
                    brxFieldDefinitionDataElementId);
            }

            BrxFieldDefinitionQuantityDataArray
                brxFieldDefinitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();
            if (brxFieldDefinitionQuantityDataArray != null)
            {
                // Subarea field: data index 1, an array whose default entries are roof layer
                // subareas, shown by name with the text "...". Its column cannot be hidden, and it
                // is also set as the group's child array definition.
                brxFieldDefinitionQuantityDataArray.Name.set("FieldSubareas", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionQuantityDataArray.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionQuantityDataArray.UiIndex = 5;
                brxFieldDefinitionQuantityDataArray.DataIndex = 1;
                brxFieldDefinitionQuantityDataArray.UiEditable = true;
                brxFieldDefinitionQuantityDataArray.DefaultDataType = DataType.kBbiBasicRoofLayerSubareaData;
                brxFieldDefinitionQuantityDataArray.FormatType =
                    BrxFieldDefinitionQuantityDataArray.EFormatType.kFormatTypeName;
                brxFieldDefinitionQuantityDataArray.UiReadOnly = false;
                brxFieldDefinitionQuantityDataArray.UiProcessReadOnly = true;
                brxFieldDefinitionQuantityDataArray.UIColumnCanBeHidden = false;
                brxFieldDefinitionQuantityDataArray.UiText.set("...", false, Modules.kBuildingBookInternational, Culture.kNeutral);
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerSubareas,
                    brxFieldDefinitionQuantityDataArray);
                brxFieldDefinitionGroupData.ChildDataArrayFieldDefinitionData =
                    brxFieldDefinitionQuantityDataArray;
            }

            BrxFieldDefinitionDataDouble brxFieldDefinitionDataDouble1 =
                new BrxFieldDefinitionDataDouble();
            // The exterior surface is calculated from the subareas' exterior surface field with
            // the kIgnoreSignCount type, and the calculation data records this definition as its
            // parent.
            BrxFieldCalculationData fieldCalculationData =
                BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofLayerSubareaExteriorSurface,
                    BrxFieldCalculationData.EType.kIgnoreSignCount);
            if (fieldCalculationData != null)
            {
                fieldCalculationData.ParentFieldDefinitionData = brxFieldDefinitionDataDouble1;
            }

            if (brxFieldDefinitionDataDouble1 != null)
            {
                brxFieldDefinitionDataDouble1.Name.set("FieldExteriorSurface", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataDouble1.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataDouble1.UiIndex = 6;
                brxFieldDefinitionDataDouble1.DataIndex = 2;
                brxFieldDefinitionDataDouble1.UiEditable = true;
                brxFieldDefinitionDataDouble1.UiProcessReadOnly = true;
                brxFieldDefinitionDataDouble1.UiProcessModified = true;
                brxFieldDefinitionDataDouble1.UiCanBeOverriden = true;
                brxFieldDefinitionDataDouble1.UiProcessCanBeOverriden = true;
                brxFieldDefinitionDataDouble1.UiReadOnly = true;
                brxFieldDefinitionDataDouble1.UiUnits = Units.kArea;
                brxFieldDefinitionDataDouble1.UiProcessNotAvailable = true;
                brxFieldDefinitionDataDouble1.UiValidationArray.add(brxFieldsManager.ValidatorArea);
                // Linked to the subareas field, with kCalculateAllFieldValues as the process type
                // for that sub data; area units and the area validator apply.
                brxFieldDefinitionDataDouble1.UiApplyToSubDataField = Fields.kBbiRoofLayerSubareas;
                brxFieldDefinitionDataDouble1.UiApplyToSubDataProcessType =
                    ProcessType.kCalculateAllFieldValues;
                brxFieldDefinitionDataDouble1.FieldCalculationData = fieldCalculationData;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerExteriorSurface,
                    brxFieldDefinitionDataDouble1);
            }

            BrxFieldDefinitionDataDouble brxFieldDefinitionDataDouble2 =
                new BrxFieldDefinitionDataDouble();
            // The interior surface is built like the exterior one, but from the subareas' interior
            // surface field, at data index 3 and column 7.
            BrxFieldCalculationData fieldCalculationData2 =
                BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofLayerSubareaInteriorSurface,
                    BrxFieldCalculationData.EType.kIgnoreSignCount);
            if (fieldCalculationData2 != null)
            {
                fieldCalculationData2.ParentFieldDefinitionData = brxFieldDefinitionDataDouble2;
            }

            if (brxFieldDefinitionDataDouble2 != null)
            {
                brxFieldDefinitionDataDouble2.Name.set("FieldInteriorSurface", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataDouble2.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataDouble2.UiIndex = 7;
                brxFieldDefinitionDataDouble2.DataIndex = 3;
                brxFieldDefinitionDataDouble2.UiEditable = true;
                brxFieldDefinitionDataDouble2.UiProcessReadOnly = true;
                brxFieldDefinitionDataDouble2.UiProcessModified = true;
                brxFieldDefinitionDataDouble2.UiCanBeOverriden = true;
                brxFieldDefinitionDataDouble2.UiProcessCanBeOverriden = true;
                brxFieldDefinitionDataDouble2.UiReadOnly = true;
                brxFieldDefinitionDataDouble2.UiUnits = Units.kArea;
                brxFieldDefinitionDataDouble2.UiProcessNotAvailable = true;
                brxFieldDefinitionDataDouble2.UiValidationArray.add(brxFieldsManager.ValidatorArea);
                brxFieldDefinitionDataDouble2.UiApplyToSubDataField = Fields.kBbiRoofLayerSubareas;
                brxFieldDefinitionDataDouble2.UiApplyToSubDataProcessType =
                    ProcessType.kCalculateAllFieldValues;
                brxFieldDefinitionDataDouble2.FieldCalculationData = fieldCalculationData2;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerInteriorSurface,
                    brxFieldDefinitionDataDouble2);
            }

            BrxFieldDefinitionDataDouble brxFieldDefinitionDataDouble3 =
                new BrxFieldDefinitionDataDouble();
            // The volume comes from the subareas' volume field, uses volume units and the volume
            // validator, and shows the not-available text from above when no value is set.
            BrxFieldCalculationData fieldCalculationData3 =
                BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiRoofLayerSubareaVolume,
                    BrxFieldCalculationData.EType.kIgnoreSignCount);
            if (fieldCalculationData3 != null)
            {
                fieldCalculationData3.ParentFieldDefinitionData = brxFieldDefinitionDataDouble3;
            }

            if (brxFieldDefinitionDataDouble3 != null)
            {
                brxFieldDefinitionDataDouble3.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataDouble3.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataDouble3.UiIndex = 8;
                brxFieldDefinitionDataDouble3.DataIndex = 4;
                brxFieldDefinitionDataDouble3.UiEditable = true;
                brxFieldDefinitionDataDouble3.UiProcessModified = true;
                brxFieldDefinitionDataDouble3.UiCanBeOverriden = true;
                brxFieldDefinitionDataDouble3.UiProcessCanBeOverriden = true;
                brxFieldDefinitionDataDouble3.UiReadOnly = true;
                brxFieldDefinitionDataDouble3.UiProcessReadOnly = true;
                brxFieldDefinitionDataDouble3.UiUnits = Units.kVolume;
                brxFieldDefinitionDataDouble3.UiValidationArray.add(brxFieldsManager.ValidatorVolume);
                brxFieldDefinitionDataDouble3.UiApplyToSubDataField = Fields.kBbiRoofLayerSubareas;
                brxFieldDefinitionDataDouble3.UiApplyToSubDataProcessType =
                    ProcessType.kCalculateAllFieldValues;
                brxFieldDefinitionDataDouble3.FieldCalculationData = fieldCalculationData3;
                brxFieldDefinitionDataDouble3.UiShowWhenValueNotSet = brxStringResource;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerVolume,
                    brxFieldDefinitionDataDouble3);
            }

            BrxFieldDefinitionDataBoolean brxFieldDefinitionDataBoolean =
                new BrxFieldDefinitionDataBoolean();
            if (brxFieldDefinitionDataBoolean != null)
            {
                // Ignore flag: data index 5, shown as yes or no, editable for several rows at
                // once, linked to the subareas field. It is also the group's ignore definition.
                brxFieldDefinitionDataBoolean.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataBoolean.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataBoolean.UiIndex = 17;
                brxFieldDefinitionDataBoolean.DataIndex = 5;
                brxFieldDefinitionDataBoolean.UiEditable = true;
                brxFieldDefinitionDataBoolean.UiReadOnly = false;
                brxFieldDefinitionDataBoolean.UiProcessReadOnly = true;
                brxFieldDefinitionDataBoolean.UiProcessModified = true;
                brxFieldDefinitionDataBoolean.UiMultiEdit = true;
                brxFieldDefinitionDataBoolean.UiValidationArray.add(brxFieldsManager.ValidatorBool);
                brxFieldDefinitionDataBoolean.UiFormatType =
                    BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
                brxFieldDefinitionDataBoolean.UiApplyToSubDataField = Fields.kBbiRoofLayerSubareas;
                brxFieldDefinitionDataBoolean.UIColumnCanBeHidden = false;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerIgnore,
                    brxFieldDefinitionDataBoolean);
                brxFieldDefinitionGroupData.IgnoreFieldDefinitionData =
                    brxFieldDefinitionDataBoolean;
            }

            BrxFieldDefinitionDataInteger brxFieldDefinitionDataInteger =
                new BrxFieldDefinitionDataInteger();
            if (brxFieldDefinitionDataInteger != null)
            {
                // Quantity type: data index 6, not editable, shown through the building part type
                // enum handler.
                brxFieldDefinitionDataInteger.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kNeutral);
                brxFieldDefinitionDataInteger.UiGroupData = brxFieldDefinitionGroupData;
                brxFieldDefinitionDataInteger.UiIndex = 18;
                brxFieldDefinitionDataInteger.DataIndex = 6;
                brxFieldDefinitionDataInteger.UiEditable = false;
                brxFieldDefinitionDataInteger.UiFormatType =
                    BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
                brxFieldDefinitionDataInteger.EnumHandleData = enumHandleData;
                resultStatus = brxFieldsManager.addFieldDefinition(Fields.kBbiRoofLayerQuantityType,
                    brxFieldDefinitionDataInteger);
            }
        }

        return resultStatus;
    }

    /// <summary>
    /// Gets the cached prototype for the roof layer type and asks it for complete new data, which
    /// goes through the standard manager. Returns null when nothing is cached or the prototype or
    /// result is of another type.
    /// </summary>
    public static BrxRoofLayerData createInstance()
    {
        if (BrxCacheManager.getObject(DataType.kBbiBasicRoofLayerData) is not BrxRoofLayerData brxRoofLayerData)
        {
            return null;
        }

        return brxRoofLayerData.createNew(NewDataType.kNewCompleteData) as BrxRoofLayerData;
    }

    /// <summary>
    /// Carries user-defined subareas of oldData over to this layer after the base update. Old
    /// subareas whose field 9 is 5 are appended to this layer's field 1, have their quantity id
    /// marked as existing, and get this layer as parent. All field values are then recalculated.
    /// The status returned is that of the last field read in the loop, or of reading the old array
    /// when nothing is carried over.
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
        BrxQuantityDataArray value = null;
        BrxQuantityDataArray value2 = null;
        int value3 = -1;
        string value4 = null;
        BrxRoofLayerData brxRoofLayerData = oldData as BrxRoofLayerData;
        base.update(oldData, context);
        if (brxRoofLayerData == null)
        {
            return ResultStatus.kInvalidInput;
        }

        base.getFieldValue(1, ref value);
        if (value == null)
        {
            return ResultStatus.kInvalidInput;
        }

        ResultStatus indexValue = brxRoofLayerData.getFieldValue(1, ref value2);
        if (value2 == null)
        {
            return ResultStatus.kInvalidInput;
        }

        for (int i = 0; i < value2.size(); i++)
        {
            if (value2.getAt(i) is not BrxRoofLayerSubareaData brxRoofLayerSubareaData)
            {
                continue;
            }

            indexValue = brxRoofLayerSubareaData.getFieldValue(9, ref value3);
            if (value3 != 5)
            {
                continue;
            }

            // The same subarea object is moved into this layer's array and its Id is raised by
            // 100000, so an Id of 42 becomes 100042.
            brxRoofLayerSubareaData.Id += 100000;
            value.add(brxRoofLayerSubareaData);

            BrxIntArray value5 = null;
            brxRoofLayerSubareaData.getFieldValue(7, ref value5);
            if (value5 != null && value5.Count > 0)
            {
                BrxBbiQuantityIdData quantityIdData = null;
                BrxBbiQuantityIdManager.instance()
                    .getQuantityIdDataFromId(value5[0], ref quantityIdData);
                if (quantityIdData != null)
                {
                    quantityIdData.markAsExisting();
                }
            }

            int position = 0;
            // Unless field 304 is among the subarea's modified fields, its name is rebuilt from
            // the current user-area prefix and the first run of digits in the old name. "Area 12b"
            // becomes the prefix plus " 12", and a name with no digits is kept as it is.
            if (!brxRoofLayerSubareaData.ModifiedFields.find(304, 0, ref position))
            {
                brxRoofLayerSubareaData.getFieldValue(1, ref value4);
                Match match = Regex.Match(value4, "(\\d+)");
                if (match.Success)
                {
                    value4 = BrxUiStringResources.getString(BrxUiStringResources
                                           .EStrings.kCalculationResults_UserArea) + " " +
                                       match.Groups[1].Value;
                    brxRoofLayerSubareaData.setFieldValue(1, value4);
                }
            }

            brxRoofLayerSubareaData.ParentData = this;
        }

        process(ProcessType.kCalculateAllFieldValues, null);
        return indexValue;
    }

    /// <summary>
    /// Builds a display name from a group label, the layer index and, optionally, a function text.
    /// The label is the original, in-place or new group string, checked in that order. When
    /// bIncludeFunction is set and the layer is not in place, the result is "label index:
    /// function", for example index 3 with function T gives label + " 3: T". Otherwise it is "label
    /// index".
    /// </summary>
    public string getLayerName(Element elem, [MarshalAs(UnmanagedType.U1)] bool bIncludeFunction)
    {
        string text;
        if (mbIsFromOriginalPart)
        {
            BrxUiCmnStringResources.instance();
            text =
                BrxUiCmnStringResources
                    .getString(BrxUiCmnStringResources.EStrings.kSLabelLayerGroupOriginal);
        }
        else if (mbIsInPlace)
        {
            BrxUiCmnStringResources.instance();
            text =
                BrxUiCmnStringResources
                    .getString(BrxUiCmnStringResources.EStrings.kSLabelLayerGroupInPlace);
        }
        else
        {
            BrxUiCmnStringResources.instance();
            text = BrxUiCmnStringResources
                .getString(BrxUiCmnStringResources.EStrings.kSLabelLayerGroupNew);
        }

        string text2 = null;
        if (bIncludeFunction && !mbIsInPlace)
        {
            if (mbIsFromOriginalPart)
            {
                text2 = msPartConstruction;
                if (text2 == null)
                {
                    text2 = "";
                }
            }
            else
            {
                // The layer function is turned into text with the given element, which may be
                // null, as in setDataToDialog.
                BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)mLayerFunction, ref text2);
            }

            text2 = string.Format("{0} {1}: {2}", text, mnLayerIndex, text2);
        }
        else
        {
            text2 = $"{text} {mnLayerIndex}";
        }

        return text2;
    }

    /// <summary>
    /// Returns the user-area prefix followed by the lowest number from 1 up that no roof layer
    /// subarea in the array uses as its field 1 name. With "P 1" and "P 2" present it gives "P 3";
    /// with only "P 2" it gives "P 1". Names are compared exactly, case included, and the array
    /// must not be null.
    /// </summary>
    public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
    {
        string prefix = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);
        int number = 1;
        string text;
        do
        {
            text = prefix + " " + number;
            bool isUsed = false;
            for (int i = 0; i < quantityDataArray.size(); i++)
            {
                if (quantityDataArray.getAt(i) is BrxRoofLayerSubareaData brxRoofLayerSubareaData)
                {
                    string name = null;
                    brxRoofLayerSubareaData.getFieldValue(1, ref name);
                    if (string.Compare(text, name) == 0)
                    {
                        isUsed = true;
                        break;
                    }
                }
            }

            if (!isUsed)
            {
                break;
            }

            number++;
        } while (number > 0);

        return text;
    }

    /// <summary>
    /// Changing the index renames the layer in getLayerName and changes the id that getDataId
    /// returns for context 2.
    /// </summary>
    public int LayerIndex
    {
        get
        {
            return mnLayerIndex;
        }
        set
        {
            mnLayerIndex = value;
        }
    }

    /// <summary>
    /// Takes priority over IsInPlace when getLayerName picks the label, and directs a whole
    /// highlight to the original part's element.
    /// </summary>
    public bool IsFromOriginalPart
    {
        [return: MarshalAs(UnmanagedType.U1)] get
        {
            return mbIsFromOriginalPart;
        }
        [param: MarshalAs(UnmanagedType.U1)] set
        {
            mbIsFromOriginalPart = value;
        }
    }

    /// <summary>
    /// Has effect in getLayerName only while IsFromOriginalPart is false, and then suppresses the
    /// function text.
    /// </summary>
    public bool IsInPlace
    {
        [return: MarshalAs(UnmanagedType.U1)] get
        {
            return mbIsInPlace;
        }
        [param: MarshalAs(UnmanagedType.U1)] set
        {
            mbIsInPlace = value;
        }
    }

    /// <summary>
    /// Not checked on assignment; any byte is cast to MaterialFunctionAssignment when converted to
    /// text.
    /// </summary>
    public byte LayerFunction
    {
        get
        {
            return mLayerFunction;
        }
        set
        {
            mLayerFunction = value;
        }
    }

    /// <summary>
    /// A null or empty value makes general string index 493 fall back to the converted layer
    /// function.
    /// </summary>
    public string PartConstruction
    {
        get
        {
            return msPartConstruction;
        }
        set
        {
            msPartConstruction = value;
        }
    }

    /// <summary>
    /// Returns the owned wrapper itself, not a copy; it is disposed together with this layer.
    /// </summary>
    public BrxElementId OriginalPartElement
    {
        get
        {
            return mOriginalPartElement;
        }
    }

    /// <summary>
    /// Returns the live list. Filling it makes the exterior highlight hatch these faces instead of
    /// merging the subareas.
    /// </summary>
    public List<BrxFaceData> FacesExteriorSurface
    {
        get
        {
            return mFacesExteriorSurface;
        }
    }

    /// <summary>
    /// Returns the live list that the interior highlight hatches directly when it is not empty.
    /// </summary>
    public List<BrxFaceData> FacesInteriorSurface
    {
        get
        {
            return mFacesInteriorSurface;
        }
    }

    /// <summary>
    /// With disposing false, only the base class is told and the element wrapper is left alone.
    /// With true, the nested finally blocks dispose mOriginalPartElement even if base.Dispose(true)
    /// throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            base.Dispose(false);
            return;
        }

        try
        {
        }
        finally
        {
            try
            {
                base.Dispose(true);
            }
            finally
            {
                mOriginalPartElement.Dispose();
            }
        }
    }
}
