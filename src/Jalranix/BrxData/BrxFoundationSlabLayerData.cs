/*
 * Models one layer of a foundation slab in a quantity take-off. The layer keeps its own identity
 * (index, in-place or original-part flags, layer function, construction name and original-part
 * element), while its quantities live in base-class fields indexed by EFields, with a child array
 * of subarea records under kSubareas. The parent slab record in mParentData supplies the element,
 * categories and building context and is recalculated when Ignore or Include change. Subareas
 * point back to the layer through ParentData, which copyFrom, update and addSubareaNumerical set
 * again. registerFields, reached through registerData, puts the field definitions into the fields
 * manager. Highlighting first merges subarea faces, solids, hatches or grid lines into this layer
 * and then passes the subareas and the parent slab to the context with the method temporarily
 * cleared.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

using Jalranix.BrxUi;
using Units = Jalranix.BrxEnums.Units;
#endregion

namespace Jalranix.BrxData
{
  /// <summary>
  /// @brief Class representing instance of foundation slab layer
  /// </summary>
  [System.Runtime.InteropServices.Guid("5D80A25D-0675-45A7-8915-EE7DE819A904")]
  public class BrxFoundationSlabLayerData : BrxQuantityElementBaseData
  {
    #region Types
    /// <summary>
    /// @brief fields for foundation slab layer
    /// </summary>
    public enum EFields
    {
      /// <summary>
      /// @brief invalid field
      /// </summary>
      kNone = -1,

      /// <summary>
      /// @brief material
      /// </summary>
      kMaterial,

      /// <summary>
      /// @brief subareas
      /// </summary>
      kSubareas,

      /// <summary>
      /// @brief area
      /// </summary>
      kSurface,

      /// <summary>
      /// @brief volume
      /// </summary>
      kVolume,

      /// <summary>
      /// @brief side area
      /// </summary>
      kSideArea,

      /// <summary>
      /// @brief circumference
      /// </summary>
      kCircumference,

      /// <summary>
      /// @brief ignore - not a real field data
      /// </summary>
      kIgnore,

      /// <summary>
      /// @brief quantity type
      /// </summary>
      kQuantityType,

      /// <summary>
      /// @brief size of fields
      /// </summary>
      kSize,
      /// <summary>
      /// These two members follow kSize, so they take the values 9 and 10 and lie outside the count
      /// that kSize gives; onPropertyModified reacts to kInclude alongside kIgnore.
      /// </summary>
      kIsFiltered,
      kInclude
    };

    /// <summary>
    /// @brief fields displayed in BuildingBook Builder (German) for foundation slab layer
    /// </summary>
    public enum EFieldsDEU
    {
      /// <summary>
      /// @brief first field
      /// </summary>
      kFirst = 8,

      /// <summary>
      /// @brief size of fields
      /// </summary>
      kSize = 9
    };
    #endregion

    #region Instance variables

    /// <summary>
    /// @brief layer index
    /// </summary>
    protected int mnLayerIndex;

    /// <summary>
    /// @brief IsFromOriginalPart if true layer is from original part.
    /// </summary>
    protected bool mbIsFromOriginalPart;

    /// <summary>
    /// @brief IsInPlace if true layer is for solid in place element,
    /// when false layer is structural or not structural. Structural
    /// layer has structural material connection.
    /// </summary>
    protected bool mbIsInPlace;

    /// <summary>
    /// @brief layer function. if IsInPlace is false, function from type structure/non structure
    /// </summary>
    protected byte mLayerFunction;

    /// <summary>
    /// @brief construction type name, if layer is from original part
    /// </summary>
    protected string msPartConstruction;

    /// <summary>
    /// @brief element id of layer original part location line
    /// </summary>
    protected readonly BrxElementId mOriginalPartElement = new BrxElementId();
    #endregion

    #region IData implementation

    /// <summary>
    /// @brief Sets data to properties dialog.
    /// @param[in] context - properties dialog context
    /// @returns ErrorStatus::eOk if success. In case of error - specific error code.
    /// </summary>
    public override ResultStatus setDataToDialog(BrxPropertiesContext context)
    {
      // The base class fills its part of the dialog first; if that fails, the layer-specific
      // element row is never written.
      ResultStatus er = base.setDataToDialog(context);
      if (er != ResultStatus.kOk)
      {
        return er;
      }

      // The parameter holder is disposed when the using block ends, so it is released on the early
      // error returns inside it as well as on the normal return.
      using (BrxPropertyParameters pr = new())
      {
        if (context == null)
        {
          return ResultStatus.kError;
        }

        if (context.Properties == null)
        {
          return ResultStatus.kError;
        }

        // resource access
        BrxResourceManager rm = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingBookInternational);
        // The resource manager turns field keys such as "FieldElement" into the localized names
        // used to find properties, so nothing can be written without it.
        if (rm == null)
        {
          return ResultStatus.kError;
        }

        // property group of the slab
        BrxPropertyArray ar = BrxBuildingbookUtil.getPropertyGroup(context, "FieldGroupBbiSlab");
        // If the slab property group is missing, no name is written and er keeps the status
        // returned by the base class.
        if (ar != null)
        {
          // layer name
          string nameName = getLayerName(null, true);
          // The name includes the layer function and has no element to resolve it against. For
          // example, a compound layer with index 3 gives "<compound prefix> 3: <function text>".
          pr.setStringValue(nameName, false, true, false);

          // select the last property
          BrxPropertyBase pbe = ar.get(rm.getString("FieldElement")) as BrxPropertyBase;
          // The current row moves to the last value of the element property before the name is
          // set, so setPropertyValue acts on that row.
          if (pbe != null)
          {
            context.Properties.setCurrentRowByIndex(pbe.Values.size() - 1);
          }

          // set name
          er = BrxPropertyBase.setPropertyValue(rm.getString("FieldElement"), ar, pr);
        }

        // This column visibility set matches the one in createProperties, so the hidden properties
        // created there are the ones filled here; the two must be changed together.
        var visibleColumns = new BrxInvisibleColumnsData(true, true, false, true, true);
        addInvisiblePropertiesToDialog("FieldGroupBbiSlab", context, visibleColumns);

        // Returns the status of setPropertyValue when the group was found, otherwise the base
        // status.
        return er;
      }
    } // setDataToDialog(BrxPropertiesContext)

    /// <summary>
    /// @brief Creates properties of properties dialog.
    /// @param[in] context - properties dialog context
    /// @returns ErrorStatus::eOk if success. In case of error - specific error code.
    /// </summary>
    public override ResultStatus createProperties(BrxPropertiesContext context)
    {
      // The context, its property arrays and its grid are all checked before the base class runs,
      // so neither the base class nor the hidden-property step gets a missing grid.
      if (context == null)
      {
        return ResultStatus.kError;
      }

      if (context.Properties == null)
      {
        return ResultStatus.kError;
      }

      if (context.Properties.DataGridView == null)
      {
        return ResultStatus.kError;
      }

      // The base properties are created first, and the hidden slab-group properties are then added
      // on top of them.
      ResultStatus er = base.createProperties(context);
      if (er != ResultStatus.kOk)
      {
        return er;
      }

      var visibleColumns = new BrxInvisibleColumnsData(true, true, false, true, true);
      createInvisiblePropertiesToDialog("FieldGroupBbiSlab", context, visibleColumns);

      return ResultStatus.kOk;
    } // createProperties(BrxPropertiesContext)

    /// <summary>
    /// @brief compare to object for sort function
    /// </summary>
    public override int CompareTo(Object obj, int context)
    {
      // Outside context 5 the base ordering is returned unchanged. In context 5 the method returns
      // 0 only when every listed value of both layers matches; the first mismatch returns the base
      // result, so this works as an equality test layered on the base comparison.
      int ret = base.CompareTo(obj, context);
      if (context != 5)
        return ret;

      // db comp
      BrxFoundationSlabLayerData otherLayer = obj as BrxFoundationSlabLayerData;
      if (otherLayer == null)
        return ret;

      // These locals are reused for each field in turn, so each pair is read fresh just before it
      // is compared.
      ElementId eid = null;
      BrxQuantityDataArray ar = null;
      BrxQuantityDataArray ar1 = null;
      double d0, d1;
      d0 = d1 = 0;
      bool b0 = false, b1 = false;
      int n0 = 0, n1 = 0;
      // Values are compared in this order: surface, volume, side area, circumference, ignore flag,
      // quantity type, name, function, material name, then subareas.
      getFieldValue((int)EFields.kSurface, ref d0);
      otherLayer.getFieldValue((int)EFields.kSurface, ref d1);
      if (BrxUtilDb.compare(d0, d1) != CompareStatus.kEquals) return ret;
      getFieldValue((int)EFields.kVolume, ref d0);
      otherLayer.getFieldValue((int)EFields.kVolume, ref d1);
      if (BrxUtilDb.compare(d0, d1) != CompareStatus.kEquals) return ret;
      getFieldValue((int)EFields.kSideArea, ref d0);
      otherLayer.getFieldValue((int)EFields.kSideArea, ref d1);
      if (BrxUtilDb.compare(d0, d1) != CompareStatus.kEquals) return ret;
      getFieldValue((int)EFields.kCircumference, ref d0);
      otherLayer.getFieldValue((int)EFields.kCircumference, ref d1);
      if (BrxUtilDb.compare(d0, d1) != CompareStatus.kEquals) return ret;
      getFieldValue((int)EFields.kIgnore, ref b0);
      otherLayer.getFieldValue((int)EFields.kIgnore, ref b1);
      // The ignore flags are turned into 0 or 1 so that the shared numeric compare can judge them.
      if (BrxUtilDb.compare(b0 ? 1 : 0, b1 ? 1 : 0) != CompareStatus.kEquals) return ret;
      getFieldValue((int)EFields.kQuantityType, ref n0);
      otherLayer.getFieldValue((int)EFields.kQuantityType, ref n1);
      if (BrxUtilDb.compare(n0, n1) != CompareStatus.kEquals) return ret;

      // name
      string buf = getLayerName(null, false);
      string buf1 = otherLayer.getLayerName(null, false);
      if (BrxUtilDb.compare(buf, buf1) != CompareStatus.kEquals) return ret;

      // function
      if (BrxUtilDb.compare(mLayerFunction, otherLayer.mLayerFunction) != CompareStatus.kEquals) return ret;

      // material
      getFieldValue((int)EFields.kMaterial, ref eid);
      // Materials are compared by the name of the resolved element. An id that does not resolve
      // counts as an empty name, so two layers whose materials both fail to resolve compare as
      // equal.
      BrxElementId beid = new(eid);

      Element elem0 = beid.getElement();
      if (elem0 != null) buf = elem0.Name;
      else buf = "";

      otherLayer.getFieldValue((int)EFields.kMaterial, ref eid);
      beid = new(eid);

      Element elem1 = beid.getElement();
      if (elem1 != null) buf1 = elem1.Name;
      else buf1 = "";

      if (BrxUtilDb.compare(buf, buf1) != CompareStatus.kEquals) return ret;

      // subareas
      getFieldValue((int)EFields.kSubareas, ref ar);
      otherLayer.getFieldValue((int)EFields.kSubareas, ref ar1);
      // If either subarea array is missing, the result is -1 whatever the base comparison said.
      if (ar == null) return -1;
      if (ar1 == null) return -1;
      // The subarea counts must match; the subareas are then compared pairwise by position with
      // the same context 5. Pairs where either entry is not a foundation slab layer subarea are
      // skipped.
      if (BrxUtilDb.compare(ar.size(), ar1.size()) != CompareStatus.kEquals) return ret;
      int i = 0;
      int il = ar.size();

      while (i < il)
      {
        var subareaData0 = ar.getAt(i) as BrxFoundationSlabLayerSubareaData;
        if (subareaData0 != null)
        {
          var subareaData1 = ar1.getAt(i) as BrxFoundationSlabLayerSubareaData;
          if (subareaData1 != null && subareaData0.CompareTo(subareaData1, 5) != 0) return ret;
        }

        i++;
      }

      // Every checked value matched, so the two layers are treated as equal.
      return 0;
    }// compareTo

    /// <summary>
    /// @brief create dynamic copy of this data
    /// </summary>
    public override object createNew(NewDataType newDataType)
    {
      // A new-instance request gets a bare object with default fields; every other request is
      // built by the standard manager for this data type.
      if (newDataType == NewDataType.kNewInstance)
      {
        return new BrxFoundationSlabLayerData();
      }

      // temporary copy
      BrxIData copy = null;

      // get standard data manager
      BrxIStandardManager sm = BrxBuildingBookInternationalizationManager.instance().StandardManager;
      if (sm == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", nameof(BrxFoundationSlabLayerData)));
        return null;
      }

      // create copy
      sm.createData(ref copy, DataType.kBbiFoundationSlabLayerData);
      var cpy = copy as BrxFoundationSlabLayerData;
      if (cpy == null)
      {
        BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", nameof(BrxFoundationSlabLayerData)));
        return null;
      }

      return cpy;
    } // createNew(NewDataType)

    /// <summary>
    /// @brief copy data from another object
    /// </summary>
    public override void copyFrom(Object obj, int context)
    {
      // The cast is done before the base copy; for a source of another type data is null, the base
      // class still copies its shared part, and the layer fields are left as they were.
      var data = obj as BrxFoundationSlabLayerData;
      base.copyFrom(obj, context);

      if (data != null)
      {
        // copy data BrxFoundationSlabLayerData
        mnLayerIndex = data.mnLayerIndex;
        mbIsFromOriginalPart = data.mbIsFromOriginalPart;
        mbIsInPlace = data.mbIsInPlace;
        mLayerFunction = data.mLayerFunction;
        msPartConstruction = data.msPartConstruction;
        // The original-part reference is copied into this layer's own readonly id object instead
        // of replacing that object, so it stays owned and disposed by this layer.
        mOriginalPartElement.setElement(data.mOriginalPartElement);

        // set parent data to subareas
        BrxQuantityDataArray ar = null;
        // The subarea array is read after the base copy, so it is the copied array whose entries
        // now get this layer as their parent.
        getFieldValue((int)EFields.kSubareas, ref ar);
        if (ar != null)
        {
          int il = ar.size();
          int i = 0;

          while (i < il)
          {
            var subareaData = ar.getAt(i) as BrxFoundationSlabLayerSubareaData;
            if (subareaData != null)
            {
              subareaData.ParentData = this;
            }

            i++;
          }
        }
      }
    } // copyFrom(IData)

    /// <summary>
    /// @brief get data (like id of some linked data ...) by context
    /// </summary>
    public override object getDataId(int context)
    {
      // Context 2 returns the layer index; every other context returns the base id field mnId.
      switch (context)
      {
        case 2:
          return mnLayerIndex;

        default:
          return mnId;
      }
    }// getDataId(int)

    /// <summary>
    /// @brief highlight data
    /// </summary>
    public override ResultStatus highlight(object obj)
    {
      // Only a highlight context is accepted; anything else returns kError without drawing.
      var context = obj as BrxHighlightContext;
      if (context == null)
      {
        return ResultStatus.kError;
      }

      // get curve data
      CurveArray curveArray = new();

      // highlight header at the end
      bool highlightHeader = true;

      // In counting mode only TotalCountOfFacesForHighlight grows and no geometry is built.
      // Hatching adds the side-area faces of every subarea, ignored ones included; for example,
      // subareas with 2, 0 and 4 side faces add 6. The grid-line method adds one for each subarea
      // that has grid lines.
      if (context.CountFacesForHighlightEnabled)
      {
        // count faces of hatched subareas
        if (context.HighlightMethod == HighlightMethod.kHatching)
        {
          BrxQuantityDataArray subareadata = null;
          getFieldValue((int)EFields.kSubareas, ref subareadata);

          if (subareadata != null)
          {
            int il = subareadata.size();
            int i = 0;

            while (i < il)
            {
              var data = subareadata.getAt(i) as BrxFoundationSlabLayerSubareaData;
              if (data != null)
              {
                context.TotalCountOfFacesForHighlight += data.FacesSideArea.Count;
              }

              i++;
            }
          }
        }
        // highlight grid lines
        else if (context.HighlightMethod == HighlightMethod.kFoundationSlabLayerGridLinesSubareas)
        {
          BrxQuantityDataArray subareadata = null;
          getFieldValue((int)EFields.kSubareas, ref subareadata);

          if (subareadata != null)
          {
            int il = subareadata.size();
            int i = 0;

            while (i < il)
            {
              var data = subareadata.getAt(i) as BrxFoundationSlabLayerSubareaData;
              if (data != null && data.FaceCircumference.GridLines != null && data.FaceCircumference.GridLines.Size > 0)
              {
                context.TotalCountOfFacesForHighlight++;
              }

              i++;
            }
          }
        }

        // highlight data
        base.highlight(obj);

        // The counting pass ends here after the base header is counted, and none of the element,
        // isolation or header steps below run.
        curveArray.Dispose();
        return ResultStatus.kOk;
      }

      if (context.HighlightElements == true)
      {
        // Under the international standard the subarea Include flags are read as well; under any
        // other standard Include stays true and only Ignore filters subareas.
        bool islambda = false;
        var buildOptData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
        if (buildOptData != null)
        {
          islambda = (buildOptData.CurrentStandard == (byte)BuildingBookStandard.kInternational) ? true : false;
        }
        // highlight elements
        if (context.HighlightMethod == HighlightMethod.kObjectTolerance)
        {
          // Object-tolerance highlighting only gathers element ids, and the header highlight at
          // the end is skipped for it.
          highlightHeader = false;

          // A layer taken from an original part highlights that part's element; any other layer
          // highlights its parent slab's element, provided a parent slab is set.
          if (mbIsFromOriginalPart == true)
          {
            context.ElementIds.add(mOriginalPartElement.ElementId);
          }
          else
          {
            var ffd = mParentData as BrxFoundationSlabData;
            if (ffd != null)
            {
              context.ElementIds.add(ffd.ElementId.ElementId);
            }
          }
        }
        // highlight faces
        else if (context.HighlightMethod == HighlightMethod.kFaces)
        {
          BrxQuantityDataArray subareaData = null;
          getFieldValue((int)EFields.kSubareas, ref subareaData);

          // Faces are built only when there is at least one subarea to take geometry from.
          if (subareaData != null && subareaData.size() > 0)
          {
            // Layer faces are rebuilt unless the first existing face is already marked
            // kElementSliceNoSubtract; in that case the current faces are kept as they are.
            if (Faces == null || Faces.Count == 0 || Faces[0].Info != (byte)EFaceType.kElementSliceNoSubtract)
            {
              if (Faces == null)
              {
                Faces = new BrxFaceDataArray();
              }

              // The first subarea's faces are copied as the starting set; later subareas only add
              // loops to the slice faces of that set.
              var firstSubareaData = subareaData.getAt(0) as BrxFoundationSlabLayerSubareaData;
              // faces can be highlighted, first time, then need faces from subareaData
              Faces.Clear();

              if (firstSubareaData.Faces != null)
              {
                Faces.copyFrom(firstSubareaData.Faces);
              }

              bool inPlace = IsInPlace;
              bool faceDataChanged = false;

              // Starts at index 1 because subarea 0 already supplied the face set, and it is not
              // tested for Ignore or Include.
              int i = 1;
              int il = subareaData.size();
              while (i < il)
              {
                var data = subareaData.getAt(i) as BrxFoundationSlabLayerSubareaData;
                if (data != null)
                {
                  // is user area ignored
                  bool ignored = false;
                  data.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIgnore, ref ignored);

                  bool include = true;
                  if (islambda)
                  {
                    data.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kInclude, ref include);
                  }

                  if (ignored == false && include == true && data.Faces != null)
                  {
                    // Only side geometry grows here; the top and bottom faces taken from the first
                    // subarea stay as they were.
                    faceDataChanged = true; // for sides surfaces, top and bottom surfaces remains same
                    // For a non-in-place layer, every loop of every face of the subarea is
                    // appended to every kElementSlice face of the layer, with no geometric
                    // matching.
                    if (inPlace == false)
                    {
                      foreach (BrxFaceData face in Faces)
                      {
                        if (face.Info != (byte)EFaceType.kElementSlice)
                        {
                          continue;
                        }

                        foreach (var df in data.Faces)
                        {
                          foreach (var it in df.Loops)
                          {
                            face.Loops.Add(new BrxLoop(it.CurveArray));
                          }
                        }
                      } // foreach
                    }
                    else
                    {
                      // For an in-place layer, each subarea face is matched to the layer slice
                      // faces by geometry, and its loops go only to the first match.
                      foreach (var df in data.Faces)
                      {
                        BrxFaceData faceData = df;

                        using (BrxPlane planeMain = new())
                        using (BrxPlane plane = new())
                        {
                          Arc arc0 = null;

                          bool isLine = faceData.Curve != null && faceData.Curve.GetType() == typeof(Line);
                          bool isArc = faceData.Curve != null && faceData.Curve.GetType() == typeof(Arc);

                          if (isLine)
                          {
                            // A line face is described by the plane whose normal is the line
                            // direction crossed with the face normal, passing through the line's
                            // start point; a layer face must give an equal plane to count as the
                            // same face.
                            planeMain.set((faceData.Curve as Line).Direction.CrossProduct(faceData.Normal), faceData.Curve.GetEndPoint(0));
                          }

                          if (isArc)
                          {
                            arc0 = faceData.Curve as Arc;
                          }

                          List<int> facesInd = new();
                          int j = 0;
                          int jl = Faces.Count;

                          // find faces based on normal and start point
                          while (j < jl)
                          {
                            BrxFaceData layerFace = Faces[j];
                            if (layerFace.Info == (byte)EFaceType.kElementSlice)
                            {
                              bool sameFace = true;

                              // A layer face whose curve is of a different kind (line against arc)
                              // is ruled out at once; a layer face without a curve passes this
                              // check.
                              if (layerFace.Curve != null && ((isLine && layerFace.Curve is not Line) || (isArc && layerFace.Curve is not Arc))) sameFace = false;

                              if (isLine && layerFace.Curve is Line)
                              {
                                plane.set((layerFace.Curve as Line).Direction.CrossProduct(layerFace.Normal), layerFace.Curve.GetEndPoint(0));
                                if (planeMain.IsEqualTo(plane) == false) sameFace = false;
                              }

                              if (sameFace && isArc && layerFace.Curve is Arc)
                              {
                                var arc1 = layerFace.Curve as Arc;
                                // Arc faces match only when their radii are equal and their
                                // normals are parallel or opposite, and the test on the normalized
                                // centre offset is met.
                                if (BrxUtilDb.compare(arc0.Radius, arc1.Radius) != CompareStatus.kEquals ||
                                    (BrxUtil.compare(arc0.Normal, arc1.Normal) != CompareStatus.kEquals &&
                                     BrxUtil.compare(arc0.Normal, -arc1.Normal) != CompareStatus.kEquals) ||
                                    (BrxUtil.compare((arc0.Center - arc1.Center).Normalize(), arc0.Normal) != CompareStatus.kEquals &&
                                     BrxUtil.compare((arc0.Center - arc1.Center).Normalize(), arc0.Normal) != CompareStatus.kEquals))
                                  sameFace = false;
                              }

                              if (sameFace)
                              {
                                facesInd.Add(j);
                              }
                            }

                            j++;

                          } // while

                          // A subarea face with no matching slice face adds none of its loops.
                          if (facesInd.Count <= 0) continue;

                          var face = Faces[facesInd[0]];
                          foreach (var it in df.Loops)
                          {
                            face.Loops.Add(new BrxLoop(it.CurveArray));
                          }
                        } // using
                      } // foreach
                    } // else
                  } // if
                } // if

                i++;
              } // while

              // Overlapping segments are cut only when at least one later subarea added loops;
              // otherwise the copied faces are left untouched.
              if (faceDataChanged == true)
              {
                // cut overlapping segments for BAS areas
                foreach (BrxFaceData face in Faces)
                {
                  if (face.Info != (byte)EFaceType.kElementSlice)
                  {
                    continue;
                  }

                  // The loop curve arrays are gathered into a CurveArrArray so the geometry helper
                  // can cut overlaps across all loops of the face together; the using block
                  // disposes the container each time.
                  using (var caa = new CurveArrArray()) // in runtime we need to be sure that dispose is called!
                  {
                    foreach (var it in face.Loops)
                    {
                      caa.Append(it.CurveArray);
                    }

                    BrxGeometryUtils.cutOverlapingSegmentsFromCurvesOfLoops(caa);
                  }
                }
              }
            } // if
          } // if
        }
        // highlight solid
        else if (context.HighlightMethod == HighlightMethod.kSolidV6)
        {
          BrxQuantityDataArray subareaData = null;
          getFieldValue((int)EFields.kSubareas, ref subareaData);
          // Solid merging needs at least two subareas; with one subarea the layer's Solids are
          // left as they are.
          if (subareaData != null && subareaData.size() > 1)
          {
            var subareaData0 = subareaData.getAt(0) as BrxFoundationSlabLayerSubareaData;
            if (subareaData0.SolidSolids.Count > 0)
            {
              // The union starts from a copy of the first solid of subarea 0, which is not
              // filtered by Ignore or Include, and only its first solid is used.
              BrxSolid bs = new();
              bs.op_Assign(subareaData0.SolidSolids[0]);
              int i = 1;
              int il = subareaData.size();
              while (i < il)
              {
                var subareaData1 = subareaData.getAt(i) as BrxFoundationSlabLayerSubareaData;

                if (subareaData1 != null)
                {
                  bool ignored = false, include = true;
                  subareaData1.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIgnore, ref ignored);
                  if (islambda)
                  {
                    // The solid and hatch paths read kIncludeBase, while the face and grid-line
                    // paths read kInclude.
                    subareaData1.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIncludeBase, ref include);
                  }

                  if (ignored == false && include == true)
                  {
                    foreach (var bss in subareaData1.SolidSolids)
                    {
                      // Each solid of each kept subarea is united into the running solid in turn.
                      bs.boolOper2(bss, BrxBoolOperType.kBoolOperUnite);
                    }
                  }
                }

                i++;
              }

              // The layer's own solids are replaced by the single united solid.
              Solids.Clear();
              Solids.setGeometry(bs);
            }
          }
        }
        // highlight hatching
        else if (context.HighlightMethod == HighlightMethod.kHatching)
        {
          BrxQuantityDataArray subareadata = null;
          getFieldValue((int)EFields.kSubareas, ref subareadata);
          if (subareadata != null)
          {
            int il = subareadata.size();
            int i = 0;

            while (i < il)
            {
              var subareaData = subareadata.getAt(i) as BrxFoundationSlabLayerSubareaData;

              if (subareaData != null)
              {
                bool ignored = false, include = true;
                subareaData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIgnore, ref ignored);
                if (islambda)
                {
                  subareaData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIncludeBase, ref include);
                }

                if (ignored == false && include == true)
                {
                  // Each side-area face of a kept subarea writes its hatch lines into the shared
                  // buffer, which is handed to the context right after that face.
                  foreach (var sa in subareaData.FacesSideArea)
                  {
                    // NOTE: used highlighting method type - create hash curves for faces
                    sa.generateHashLines(context, curveArray);
                    context.addCurves(curveArray, (int)HighlightObjectType.eEntityCurve);
                  }
                }
              }

              i++;
            }
          }
        }
        // highlight grid lines
        else if (context.HighlightMethod == HighlightMethod.kFoundationSlabLayerGridLinesSubareas)
        {
          BrxQuantityDataArray subareadata = null;
          getFieldValue((int)EFields.kSubareas, ref subareadata);

          if (subareadata != null)
          {
            int il = subareadata.size();
            int i = 0;

            while (i < il)
            {
              var data = subareadata.getAt(i) as BrxFoundationSlabLayerSubareaData;

              if (data != null)
              {
                bool ignored = false, include = true;
                data.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIgnore, ref ignored);
                if (islambda)
                {
                  data.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kInclude, ref include);
                }

                if (ignored == false && include == true)
                {
                  // NOTE: used highlighting method type - preuse into curve buffer, group of curves
                  context.addCurves(data.FaceCircumference.GridLines, true, (int)HighlightObjectType.eEntityCurve);
                }
              }

              i++;
            }
          }
        }

        // highlight surface grid lines and solids
        if (context.HighlightMethod != HighlightMethod.kObjectTolerance)
        {
          // save method
          HighlightMethod savedMethod = context.HighlightMethod;
          // The method is cleared and isolation switched off so that highlightQuantityDataArray
          // draws the subareas in the default way; both are restored right after, and the caller's
          // values stay in place.
          context.HighlightMethod = HighlightMethod.kUndefined;

          // save isolateElements
          bool savedIsolateElements = context.IsolateElements;
          context.IsolateElements = false;

          // highlight subareas
          BrxQuantityDataArray subareadata = null;
          getFieldValue((int)EFields.kSubareas, ref subareadata);
          context.highlightQuantityDataArray(subareadata, false, false);

          // restore method and isolateElements
          context.HighlightMethod = savedMethod;
          context.IsolateElements = savedIsolateElements;

          // highlight parent
          if (context.HighlightMethod != HighlightMethod.kUndefined)
          {
            var parentData = mParentData as BrxFoundationSlabData;
            if (parentData != null)
            {
              // save method
              savedMethod = context.HighlightMethod;
              context.HighlightMethod = HighlightMethod.kUndefined;

              // save isolateElements
              savedIsolateElements = context.IsolateElements;
              context.IsolateElements = false;

              // hightlight parent as default
              parentData.highlight(context);

              // restore method and isolate element
              context.HighlightMethod = savedMethod;
              context.IsolateElements = savedIsolateElements;
            }
          }
        } // if
      } // if - highlight elements

      // isolation
      if (context.IsolateElements == true && context.HighlightIsolateMethod == HighlightIsolateMethod.kQuantityData)
      {
        BrxQuantityDataArray subareadata = null;
        getFieldValue((int)EFields.kSubareas, ref subareadata);

        // highlight quantity data
        context.highlightQuantityDataArray(subareadata, true, false);

        // isolation header
        var parentData = mParentData as BrxFoundationSlabData;
        if (parentData != null)
        {
          // save highlight elements
          bool savedHighlightElements = context.HighlightElements;
          // Element highlighting is switched off while the parent runs, so the parent only adds
          // its isolation part and does not repeat its element highlight.
          context.HighlightElements = false;

          // highlight parent
          parentData.highlight(context);

          // restore highlight elements
          context.HighlightElements = savedHighlightElements;
        }
      }

      // no additional fields
      if (highlightHeader == false)
      {
        // Only object-tolerance highlighting clears highlightHeader, so only that method skips the
        // base header.
        curveArray.Dispose();
        return ResultStatus.kOk;
      }

      // highlight header
      base.highlight(obj);

      curveArray.Dispose();
      return ResultStatus.kOk;
    }// highlight(object)

    /// <summary>
    /// @brief called when new property is modified
    /// </summary>
    public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
    {
      // The base class handles the change first, and a failure there is returned unchanged.
      ResultStatus er = base.onPropertyModified(propertyModified, context);
      if (er != ResultStatus.kOk)
        return er;

      if (context != null && propertyModified != null)
      {
        // Only direct edits and multi-edit events on the Ignore or Include fields start the parent
        // recalculation below.
        if (context.Type == PropertiesContextType.kPropertiesModified || context.Type == PropertiesContextType.kEventHandleMultiEdit)
        {
          if ((int)propertyModified.DataField == (int)EFields.kIgnore ||
              (int)propertyModified.DataField == (int)EFields.kInclude)
          {
            // In multi-edit the new values are still in the dialog, so they are read into this
            // object before the parent recalculates.
            if (context.Type == PropertiesContextType.kEventHandleMultiEdit)
              getDataFromDialog(context);

            // recalculate parent
            var fsd = ParentData as BrxFoundationSlabData;
            if (fsd != null)
            {
              // The parent slab is recalculated so its totals reflect the changed subarea
              // filtering.
              fsd.process(ProcessType.kCalculate, null);

              // Missing property arrays after the recalculation return kError, even though the
              // parent has already been recalculated.
              BrxPropertyArrayArray pap = context.Properties;
              if (pap == null)
              {
                return ResultStatus.kError;
              }

              // save row id
              int row = pap.CurrentRow;

              // display parent data
              pap.setCurrentRowById(fsd.getDataId(-1));
              // The parent's row is selected by its own id (context -1) and refilled as a plain
              // set, then the grid returns to the saved row; context.Type stays kPropertiesSet
              // afterwards.
              context.Type = PropertiesContextType.kPropertiesSet;
              fsd.setDataToDialog(context);
              pap.setCurrentRowByIndex(row);
            }
          }
        }
      }
      // Reached when nothing needed handling or the parent row was refreshed.
      return ResultStatus.kOk;
    }// onPropertyModified(BrxPropertyBase, BrxPropertiesContext)

    /// <summary>
    /// @brief Register IData
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      // A priority query only reports the layer-data priority and returns without registering
      // anything.
      if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
      {
        registerContextData.Priority = BrxRegisterContextData.EPriority.kLayerData;
        return;
      }

      // The configuration lists the international-standard fields this layer exposes; the base
      // registerData then records it before the field definitions are registered.
      Jalranix.CyvivikData.CyvivikQuantityConfigurationData configData = new();
      if (configData != null)
      {
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerMaterial);
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerSubareas); // point to LAMBDA also
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerMass); // point to LAMBDA also
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerVolume); // point to LAMBDA also
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerSideArea); // point to LAMBDA also
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerCircumference); // point to LAMBDA also
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerIgnore);
        configData.addField(BuildingBookStandard.kInternational, Fields.kBbiSlabLayerQuantityType);
      }
      registerData(registerContextData, configData);

      // register fields
      registerFields();
    }// registerData(BrxRegisterContextData)

    /// <summary>
    /// @brief process data
    /// </summary>
    public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
    {
      if (processType == ProcessType.kCalculate)
      {
        // Recalculates every field value; for the surface, volume and side-area definitions the
        // registered sums come from the subareas.
        calculateAllFieldValues(null, null);
      }
      else if (processType == ProcessType.kGetFoundData)
      {
        if (context != null)
        {
          // Marks the data as found and lets the base class add its own result.
          context.FoundData = true;
          base.process(ProcessType.kGetFoundData, context);
        }
      }
      else if (processType == ProcessType.kGetFieldSpecificHandling)
      {
        if (context != null)
        {
          // Mass, volume, side area and circumference are flagged for the quantity manager; every
          // other field gets no special handling.
          if ((int)context.FieldDefinitionData.DataField == (int)Fields.kBbiSlabLayerMass ||
              (int)context.FieldDefinitionData.DataField == (int)Fields.kBbiSlabLayerVolume ||
              (int)context.FieldDefinitionData.DataField == (int)Fields.kBbiSlabLayerSideArea ||
              (int)context.FieldDefinitionData.DataField == (int)Fields.kBbiSlabLayerCircumference)
          {
            context.IntValue = (int)FieldSpecificHandling.eQuantityManger;
          }
          else
          {
            context.IntValue = (int)FieldSpecificHandling.eNone;
          }
        }
      }
      else if (processType == ProcessType.kUiGetSupportedHighlightMethods)
      {
        if (context != null)
        {
          // Object tolerance is refused when the parent slab's element no longer resolves or the
          // parent is flagged invalid; it is allowed otherwise, including when no parent slab is
          // set.
          if (context.IntValue == (int)HighlightMethod.kObjectTolerance)
          {
            var fsd = ParentData as BrxFoundationSlabData;
            if (fsd != null && (fsd.ElementId.getElement() == null || fsd.IsValid == false))
            {
              return ResultStatus.kNotEditableByTolerance;
            }

            return ResultStatus.kOk;
          }
          // Every other highlight method is decided by the base class.
          return base.process(processType, context);
        }
      }
      // Other process types, and requests without a context, return kOk without doing anything.
      return ResultStatus.kOk;
    }// process(ProcessType, IContextData)

    /// <summary>
    /// @brief get data type, should return native data type id
    /// </summary>
    public override DataType getDataType()
    {
      // The fixed type id used by createNew, createInstance and registerFields to find this class.
      return DataType.kBbiFoundationSlabLayerData;
    }// getDataType()

    /// <summary>
    /// @brief get general field value
    /// </summary>
    /// <remarks> Don't need all functions, we use only eString. </remarks>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref string sValue)
    {
      // info from parent slab
      if (nIndex == (int)GeneralFields.kInfoOpeningTypeId || nIndex == (int)GeneralFields.kInfoOpeningHostTypeId)
      {
        // Opening type ids come from the parent slab; with no parent slab the call falls through
        // to the final status.
        var parent = mParentData as BrxFoundationSlabData;
        if (parent != null)
        {
          return parent.getGeneralFieldValueExt(nIndex, ref sValue);
        }
      }
      else if (nIndex == (int)GeneralFields.kLayerTypeId)
      {
        // The layer type id is the original-part construction name when one is set; otherwise it
        // is the material function text for LayerFunction, looked up against the parent slab's
        // element.
        sValue = "";

        // from internal equnation
        if (!string.IsNullOrEmpty(PartConstruction))
        {
          sValue = PartConstruction;
        }
        else // get function manually
        {
          var parent = mParentData as BrxFoundationSlabData;
          if (parent != null)
          {
            Element elem = parent.ElementId.getElement();
            if (elem != null)
            {
              BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)LayerFunction, ref sValue);
            }
          }
        }
      }

      // The layer-type branch fills sValue and then ends here, as do indices this override does
      // not handle.
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// @brief get general field value
    /// </summary>
    /// <remarks> Don't need all functions, we use only BrxQuantityDataArray. </remarks>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref BrxQuantityDataArray arr)
    {
      // layer has subbareas
      if (nIndex == (int)GeneralFields.kContainsQuantityDataArray)
        return base.getFieldValueExt((int)EFields.kSubareas, ref arr);

      // Only the request for the contained quantity array is answered, and it is answered with the
      // layer's subarea array.
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// @brief get general field value
    /// </summary>
    /// <remarks> Don't need all functions, we use only double. </remarks>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
    {
      // call base quantity data
      if (nIndex == (int)GeneralFields.kLength)
        return base.getFieldValueExt((int)EFields.kSurface, ref dValue);

      // call base quantity data
      if (nIndex == (int)GeneralFields.kArea)
        return base.getFieldValueExt((int)EFields.kVolume, ref dValue);

      // call base quantity data
      if (nIndex == (int)GeneralFields.kVolume)
        return base.getFieldValueExt((int)EFields.kSideArea, ref dValue);

      // call base quantity data
      if (nIndex == (int)GeneralFields.kLengthSortValue)
        return base.getFieldValueExt((int)EFields.kCircumference, ref dValue);

      // The general fields map onto layer fields as kLength to kSurface, kArea to kVolume, kVolume
      // to kSideArea and kLengthSortValue to kCircumference; any other index ends here.
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// @brief get general field value
    /// </summary>
    /// <remarks> Don't need all functions, we use only bool. </remarks>
    public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
    {
      // The array is used only by the multi-layer query below.
      BrxQuantityDataArray ar = null;

      // call base data
      if (nIndex == (int)GeneralFields.kIgnore)
        return base.getFieldValueExt((int)EFields.kIgnore, ref bValue);

      // sub to parent
      if (nIndex == (int)GeneralFields.kInfoIgnored)
      {
        // The ignored-info state is taken from the parent slab; without a parent slab the call
        // falls through to kNotImplementedYet.
        var parent = mParentData as BrxFoundationSlabData;
        if (parent != null)
        {
          return parent.getGeneralFieldValueExt((int)GeneralFields.kInfoIgnored, ref bValue);
        }
      }

      // is multi layer - more than one subarea
      else if (nIndex == (int)GeneralFields.kInfoIsMultiLayer)
      {
        // bValue is reset first, so a missing subarea array leaves false together with kError.
        bValue = false;
        getFieldValue((int)EFields.kSubareas, ref ar);
        if (ar == null)
          return ResultStatus.kError;

        // For example, two subareas give true and one subarea gives false.
        bValue = (ar.size() > 1 ? true : false);

        return ResultStatus.kOk;
      }

      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// @brief add data to sub quantity data array
    /// </summary>
    public ResultStatus addSubareaNumerical(ref BrxFoundationSlabLayerSubareaData wallLayerSubareaData, ref BrxBbiQuantityIdData quantityIdData)
    {
      // Both outputs are cleared at the start, so each error return leaves them null for the
      // caller.
      wallLayerSubareaData = null;
      quantityIdData = null;

      // find slab data
      BrxFoundationSlabData wallData = mParentData as BrxFoundationSlabData;
      if (wallData == null)
      {
        return ResultStatus.kError;
      }

      BrxIntArray categories = null;
      // The parent slab's categories are copied onto the new subarea, so a slab without categories
      // cannot receive one.
      wallData.getFieldValue((int)BrxFoundationSlabData.EFields.kCategory, ref categories);

      if (categories == null)
      {
        return ResultStatus.kError;
      }

      // The building record above the slab supplies the next data id for the new subarea.
      BrxBuildingData parentData = wallData.ParentData as BrxBuildingData;

      // return if no parent data defined
      if (parentData == null)
      {
        return ResultStatus.kError;
      }

      // modify subareas
      BrxQuantityDataArray subs = null;
      // The returned status is kept in er, which decides below whether a quantity id is used when
      // the slab has no element.
      ResultStatus er = getFieldValue((int)EFields.kSubareas, ref subs);
      if (subs == null)
      {
        return ResultStatus.kError;
      }

      // create default slab layer subarea numerical data IData memory management
      wallLayerSubareaData = BrxFoundationSlabLayerSubareaData.createInstance();
      if (wallLayerSubareaData == null)
      {
        return ResultStatus.kError;
      }

      // set parent data
      wallLayerSubareaData.ParentData = this;

      if (wallLayerSubareaData == null)
      {
        return ResultStatus.kError;
      }

      // set id
      wallLayerSubareaData.Id = parentData.NextDataID;

      // set name
      string name = getUserAreaName(subs);

      // set quantity id to subarea
      BrxIntArray ar1 = new(); // element id specifies number of child elements of children data
      // -1 is stored when the slab has no element or the quantity id manager gives no data.
      int quantityId = -1;

      Element elem = wallData.ElementId.getElement();
      if (elem != null)
      {
        Level level = null;
        BrxUtil.getLevel(elem, ref level);
        // A quantity id is created for the slab element on its level; on success it is also
        // returned to the caller.
        er = BrxBbiQuantityIdManager.instance().createQuantityId(elem, level, ref quantityIdData);
      }

      if (er == ResultStatus.kOk && quantityIdData != null)
      {
        quantityId = quantityIdData.Id;
      }

      // The quantity id field holds a one-entry array containing this id.
      ar1.Add(quantityId);

      // modify data
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityType, 1); // type
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kName, name);  // name
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kIgnore, false);   // ignore
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kArea, 0.0);    // surface
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kVolume, 0.0);    // volume
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kSideArea, 0.0);    // side area
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kCircumference, 0.0);    // circumference
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kLength, 0.0);    // length
      wallLayerSubareaData.setFieldValue((int)BrxWallLayerSubareaData.EFields.kQuantityId, ar1);  // element id specifies number of child elements of children data
      wallLayerSubareaData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIgnore, false);  // ignore
      wallLayerSubareaData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, (int)QuantityType.eUserDefined);  // type - manually added
      wallLayerSubareaData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kCategory, categories);  // category
      // Include flags are set only under the international standard, matching the flags that
      // highlight reads only in that case.
      if (BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData.CurrentStandard == (byte)BuildingBookStandard.kInternational)
      {
        wallLayerSubareaData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kInclude, true);
        wallLayerSubareaData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kIncludeBase, true);
      }

      // The new subarea is added to this layer's subareas; the caller gets it and its quantity id
      // data through the ref outputs.
      subs.add(wallLayerSubareaData);

      return ResultStatus.kOk;
    }// addSubareaNumerical(ref BrxFoundationSlabLayerSubareaData, ref BrxBbiQuantityIdData)

    /// <summary>
    /// @brief register data fields
    /// </summary>
    public static ResultStatus registerFields()
    {
      BrxFieldDefinitionDataDouble fieldDefinitionDataDouble;

      ResultStatus er = ResultStatus.kOk;
      // The fields manager stores every group and field definition registered below.
      BrxFieldsManager fm = BrxFieldsManager.instance();

      // text shown when value is not set
      BrxStringResource valueNotAvailable = new();
      // A newly constructed object is never null, so this check cannot fail.
      if (valueNotAvailable == null)
      {
        return ResultStatus.kError;
      }

      // This placeholder text is shown for the volume, side area and circumference fields when
      // their value is not set.
      valueNotAvailable.set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kInvalid);

      if (fm == null)
      {
        return ResultStatus.kError;
      }

      // group data
      BrxFieldDefinitionGroupData groupData = new();
      if (groupData != null)
      {
        groupData.Name.set("FieldGroupBbiSlabLayer", false, Modules.kNone, Culture.kInvalid); // element
        groupData.Index = 1;
        groupData.TreeLevels = 1;

        // The slab layer group is bound to this data type, and every definition below refers back
        // to it through UiGroupData.
        er = fm.addFieldDefinitionGroup(FieldGroups.kBbiSlabLayer, DataType.kBbiFoundationSlabLayerData, groupData);

        // element id
        BrxFieldDefinitionDataElementId fieldDefinitionDataElementId = new();
        if (fieldDefinitionDataElementId != null)
        {
          fieldDefinitionDataElementId.Name.set("FieldMaterial", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataElementId.UiGroupData = groupData;
          // UiIndex orders the columns: material 4, subareas 5, surface 6, volume 7, side area 8,
          // circumference 9, ignore 12, quantity type 13.
          fieldDefinitionDataElementId.UiIndex = 4;
          fieldDefinitionDataElementId.DataIndex = (int)EFields.kMaterial;
          fieldDefinitionDataElementId.UiEditable = true;
          fieldDefinitionDataElementId.UiReadOnly = true;
          // The material is editable in principle but read-only in the grid, and it is shown as an
          // integer string.
          fieldDefinitionDataElementId.UiFormatType = BrxFieldDefinitionDataElementId.EFormatType.kIntegerString;
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerMaterial, fieldDefinitionDataElementId);
        }

        // quantity sub array
        var fieldDefinitionQuantityDataArray = new BrxFieldDefinitionQuantityDataArray();
        if (fieldDefinitionQuantityDataArray != null)
        {
          fieldDefinitionQuantityDataArray.Name.set("FieldSubareas", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionQuantityDataArray.UiGroupData = groupData;
          fieldDefinitionQuantityDataArray.UiIndex = 5;
          fieldDefinitionQuantityDataArray.DataIndex = (int)EFields.kSubareas;
          fieldDefinitionQuantityDataArray.UiEditable = true;
          fieldDefinitionQuantityDataArray.DefaultDataType = DataType.kBbiFoundationSlabLayerSubareaData;
          // Subarea entries are added to the dialog as child rows of type
          // kBbiFoundationSlabLayerSubareaData, and the column cannot be hidden.
          fieldDefinitionQuantityDataArray.FormatType = BrxFieldDefinitionQuantityDataArray.EFormatType.kAddDataToDialog;
          fieldDefinitionQuantityDataArray.UiReadOnly = false;
          fieldDefinitionQuantityDataArray.UiProcessReadOnly = true;
          fieldDefinitionQuantityDataArray.UIColumnCanBeHidden = false;
          fieldDefinitionQuantityDataArray.UiText.set("...", false, Modules.kBuildingBookInternational, Culture.kInvalid);

          er = fm.addFieldDefinition(Fields.kBbiSlabLayerSubareas, fieldDefinitionQuantityDataArray);
          // The group records this definition as its child array field, linking the layer rows to
          // their subarea rows.
          groupData.ChildDataArrayFieldDefinitionData = fieldDefinitionQuantityDataArray;
        }

        // surface
        fieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
        // The surface is summed over the subareas; if no calculation data is found, the definition
        // is not registered.
        var fc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerSurface, BrxFieldCalculationData.EType.kSum);
        if (fc != null)
        {
          fc.ParentFieldDefinitionData = fieldDefinitionDataDouble;

          fieldDefinitionDataDouble.Name.set("FieldSurface", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataDouble.UiGroupData = groupData;
          fieldDefinitionDataDouble.UiIndex = 6;
          fieldDefinitionDataDouble.DataIndex = (int)EFields.kSurface;
          fieldDefinitionDataDouble.UiEditable = true;
          fieldDefinitionDataDouble.UiProcessReadOnly = true;
          fieldDefinitionDataDouble.UiProcessModified = true;
          fieldDefinitionDataDouble.UiCanBeOverriden = true;
          fieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
          fieldDefinitionDataDouble.UiReadOnly = true;
          fieldDefinitionDataDouble.UiUnits = Units.kArea;
          // Whether the value shows as unavailable depends on the Ignore state.
          fieldDefinitionDataDouble.UiProcessNotAvailable = true; // depends on 'Ignore' state
          fieldDefinitionDataDouble.UiValidationArray.add(fm.ValidatorArea);
          // Overriding this value applies to the subareas and then starts a calculate pass.
          fieldDefinitionDataDouble.UiApplyToSubDataField = Fields.kBbiSlabLayerSubareas;
          fieldDefinitionDataDouble.UiApplyToSubDataProcessType = ProcessType.kCalculate;
          fieldDefinitionDataDouble.FieldCalculationData = fc;
          // The surface definition is added under the Mass key, the same key that registerData
          // lists and process hands to the quantity manager.
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerMass, fieldDefinitionDataDouble);
        }

        // volume
        fieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
        fc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerVolume, BrxFieldCalculationData.EType.kSum);
        if (fc != null)
        {
          fc.ParentFieldDefinitionData = fieldDefinitionDataDouble;

          fieldDefinitionDataDouble.Name.set("FieldVolume", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataDouble.UiGroupData = groupData;
          fieldDefinitionDataDouble.UiIndex = 7;
          fieldDefinitionDataDouble.DataIndex = (int)EFields.kVolume;
          fieldDefinitionDataDouble.UiEditable = true;
          fieldDefinitionDataDouble.UiProcessModified = true;
          fieldDefinitionDataDouble.UiCanBeOverriden = true;
          fieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
          fieldDefinitionDataDouble.UiReadOnly = true;
          fieldDefinitionDataDouble.UiProcessReadOnly = true;
          fieldDefinitionDataDouble.UiUnits = Units.kVolume;
          fieldDefinitionDataDouble.UiValidationArray.add(fm.ValidatorVolume);
          fieldDefinitionDataDouble.UiApplyToSubDataField = Fields.kBbiSlabLayerSubareas;
          fieldDefinitionDataDouble.UiApplyToSubDataProcessType = ProcessType.kCalculate;
          fieldDefinitionDataDouble.FieldCalculationData = fc;
          fieldDefinitionDataDouble.UiShowWhenValueNotSet = valueNotAvailable;
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerVolume, fieldDefinitionDataDouble);
        }

        // area of bottom side
        fieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
        // Side area and circumference use the side-sum calculation type instead of the plain sum
        // used for surface and volume.
        fc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerSideArea, BrxFieldCalculationData.EType.kSumOfSide);
        if (fc != null)
        {
          fc.ParentFieldDefinitionData = fieldDefinitionDataDouble;

          fieldDefinitionDataDouble.Name.set("FieldSideArea", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataDouble.UiGroupData = groupData;
          fieldDefinitionDataDouble.UiIndex = 8;
          fieldDefinitionDataDouble.DataIndex = (int)EFields.kSideArea;
          fieldDefinitionDataDouble.UiEditable = true;
          fieldDefinitionDataDouble.UiProcessModified = true;
          fieldDefinitionDataDouble.UiCanBeOverriden = true;
          fieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
          fieldDefinitionDataDouble.UiReadOnly = true;
          fieldDefinitionDataDouble.UiProcessReadOnly = true;
          fieldDefinitionDataDouble.UiUnits = Units.kArea;
          fieldDefinitionDataDouble.UiValidationArray.add(fm.ValidatorArea);
          fieldDefinitionDataDouble.UiApplyToSubDataField = Fields.kBbiSlabLayerSubareas;
          fieldDefinitionDataDouble.UiApplyToSubDataProcessType = ProcessType.kCalculate;
          fieldDefinitionDataDouble.FieldCalculationData = fc;
          fieldDefinitionDataDouble.UiShowWhenValueNotSet = valueNotAvailable;
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerSideArea, fieldDefinitionDataDouble);
        }

        // circumference
        fieldDefinitionDataDouble = new BrxFieldDefinitionDataDouble();
        // Unlike the other sums, the circumference definition has no apply-to-subarea field.
        fc = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiSlabLayerCircumference, BrxFieldCalculationData.EType.kSumOfSide);
        if (fc != null)
        {
          fc.ParentFieldDefinitionData = fieldDefinitionDataDouble;

          fieldDefinitionDataDouble.Name.set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataDouble.UiGroupData = groupData;
          fieldDefinitionDataDouble.UiIndex = 9;
          fieldDefinitionDataDouble.DataIndex = (int)EFields.kCircumference;
          fieldDefinitionDataDouble.UiEditable = true;
          fieldDefinitionDataDouble.UiProcessModified = true;
          fieldDefinitionDataDouble.UiCanBeOverriden = true;
          fieldDefinitionDataDouble.UiProcessCanBeOverriden = true;
          fieldDefinitionDataDouble.UiReadOnly = true;
          fieldDefinitionDataDouble.UiProcessReadOnly = true;
          fieldDefinitionDataDouble.UiUnits = Units.kLength;
          fieldDefinitionDataDouble.UiProcessNotAvailable = true; // depends on 'Ignore' state
          fieldDefinitionDataDouble.UiShowWhenValueNotSet = valueNotAvailable;
          fieldDefinitionDataDouble.UiValidationArray.add(fm.ValidatorLength);
          fieldDefinitionDataDouble.FieldCalculationData = fc;
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerCircumference, fieldDefinitionDataDouble);
        }

        // ignore
        var fieldDefinitionDataIgnore = new BrxFieldDefinitionDataBoolean();
        if (fieldDefinitionDataIgnore != null)
        {
          fieldDefinitionDataIgnore.Name.set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataIgnore.UiGroupData = groupData;
          fieldDefinitionDataIgnore.UiIndex = 12;
          fieldDefinitionDataIgnore.DataIndex = (int)EFields.kIgnore;
          fieldDefinitionDataIgnore.UiEditable = true;
          fieldDefinitionDataIgnore.UiReadOnly = false;
          fieldDefinitionDataIgnore.UiProcessReadOnly = true;
          fieldDefinitionDataIgnore.UiProcessModified = true;
          // Ignore can be edited across several rows at once; such edits reach onPropertyModified
          // as multi-edit events.
          fieldDefinitionDataIgnore.UiMultiEdit = true;
          fieldDefinitionDataIgnore.UiValidationArray.add(fm.ValidatorBool);
          fieldDefinitionDataIgnore.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kCheckBox;
          fieldDefinitionDataIgnore.UiApplyToSubDataField = Fields.kBbiSlabLayerSubareas;
          fieldDefinitionDataIgnore.UIColumnCanBeHidden = false;
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerIgnore, fieldDefinitionDataIgnore);
          // The group keeps the ignore definition as its ignore field.
          groupData.IgnoreFieldDefinitionData = fieldDefinitionDataIgnore;
        }

        // quantity type
        BrxFieldDefinitionDataInteger fieldDefinitionDataInt = new();
        if (fieldDefinitionDataInt != null)
        {
          fieldDefinitionDataInt.Name.set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kInvalid);
          fieldDefinitionDataInt.UiGroupData = groupData;
          fieldDefinitionDataInt.UiIndex = 13;
          fieldDefinitionDataInt.DataIndex = (int)EFields.kQuantityType;
          fieldDefinitionDataInt.UiEditable = false;
          fieldDefinitionDataInt.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
          // The quantity type is not editable and is shown as an item of the building part type
          // enumeration.
          fieldDefinitionDataInt.EnumHandleData = new BrxBuildingPartTypeEnumHandleData();
          er = fm.addFieldDefinition(Fields.kBbiSlabLayerQuantityType, fieldDefinitionDataInt);
        }
      }

      // Only the status of the last registration is returned, since each call overwrites er.
      return er;
    } // registerFields()

    #endregion // IData implementation

    #region Methods

    /// <summary>
    /// @brief create instance
    /// </summary>
    public static BrxFoundationSlabLayerData createInstance()
    {
      // Returns null when no object of this type is cached; otherwise a full copy built by the
      // cached object's createNew.
      return BrxCacheManager.getObject(DataType.kBbiFoundationSlabLayerData) is not BrxFoundationSlabLayerData wallLayerData ? null : (wallLayerData.createNew(NewDataType.kNewCompleteData) as BrxFoundationSlabLayerData);
    } // createInstance()

    /// <summary>
    /// @brief update foundation slab layer
    /// </summary>
    public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
    {
      BrxFoundationSlabLayerSubareaData updSub;
      BrxFoundationSlabLayerData old;
      BrxQuantityDataArray ar = null;

      BrxQuantityDataArray arOld = null;
      BrxBbiQuantityIdData qidd = null;
      // Holds the last digit match while user subareas are renamed.
      var match = default(System.Text.RegularExpressions.Match);

      int st = -1, i = 0, il;
      int foundIndex = 0;
      ResultStatus er;
      string subareaName = null;

      old = oldData as BrxFoundationSlabLayerData;

      // The base update runs first, and its result is not checked.
      base.update(oldData, context);

      // modified sub
      if (old == null)
      {
        return ResultStatus.kError;
      }

      // The subarea array of this new data receives the carried-over manual subareas of the old
      // data.
      getFieldValue((int)EFields.kSubareas, ref ar);
      if (ar == null)
      {
        return ResultStatus.kError;
      }

      // old data
      er = old.getFieldValue((int)EFields.kSubareas, ref arOld);
      if (arOld == null)
      {
        return ResultStatus.kError;
      }

      il = arOld.size();

      while (i < il)
      {
        updSub = arOld.getAt(i) as BrxFoundationSlabLayerSubareaData;
        if (updSub != null)
        {
          er = updSub.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, ref st);
          // Only user-defined subareas are moved from the old data; the other old subareas are not
          // carried over.
          if (st == (byte)QuantityType.eUserDefined)
          {
            // increase id to handle the clean up correctly for manually added data
            updSub.Id += 100000;
            ar.add(updSub);

            // get quantityid assigned to slab id and make sure it is not removed!
            BrxIntArray intArray = null;
            updSub.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityId, ref intArray);
            if (intArray != null && intArray.Count > 0)
            {
              qidd = null;
              // The quantity id of a moved subarea is marked as existing so it is kept.
              BrxBbiQuantityIdManager.instance().getQuantityIdDataFromId(intArray[0], ref qidd);
              qidd?.markAsExisting();
            }

            // A name the user has not edited is rebuilt from the current user-area string and the
            // first run of digits in the old name, so "<old text> 3" becomes "<current text> 3"; a
            // name without digits is left unchanged.
            if (!updSub.ModifiedFields.find((int)BrxFoundationSlabLayerSubareaData.EFields.kName, 0, ref foundIndex))
            {
              updSub.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kName, ref subareaName);
              match = Regex.Match(subareaName, @"(\d+)");
              if (match.Success)
              {
                subareaName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea) + " " + match.Groups[1].Value;
                updSub.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kName, subareaName);
              }
            }
            // The moved subarea now belongs to this layer.
            updSub.ParentData = this;
          }
        }

        i++;
      }//while

      // Totals are recalculated after the carried-over subareas have been added.
      process(ProcessType.kCalculate, null);

      // Returns the status of the last field read in the loop, or of reading the old array when
      // there were no old subareas.
      return er;
    }//update(BrxQuantityData, BrxPropertiesContext)

    /// <summary>
    /// @brief layer name
    /// </summary>
    public string getLayerName(Element elem, bool bIncludeFunction)
    {
      // Makes sure the string resource instance exists before its strings are read.
      BrxUiCmnStringResources.instance();
      // The prefix is chosen with the original-part flag taking priority over the in-place flag,
      // and compound as the remaining case.
      var prefix = mbIsFromOriginalPart ? BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerOriginal) :
        mbIsInPlace ? BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerInPlace) :
        BrxUiCmnStringResources.getString(BrxUiCmnStringResources.EStrings.kLayerCompound);

      // Function text is added only on request and only for layers that are not in place.
      if (bIncludeFunction && mbIsInPlace == false)
      {
        string str = null;
        if (mbIsFromOriginalPart == true)
        {
          // An original-part layer uses its construction name, and a missing name becomes "".
          str = msPartConstruction;
          if (str == null)
          {
            str = "";
          }
        }
        else
        {
          // Other layers turn the stored function byte into text for the given element, which
          // callers here pass as null.
          BrxUtil.convertMaterialFunctionToString(elem, (MaterialFunctionAssignment)mLayerFunction, ref str);
        }

        // For example, original-part layer 2 with construction "Base" gives "<original prefix> 2:
        // Base".
        return $"{prefix} {mnLayerIndex}: {str}";
      }

      return $"{prefix} {mnLayerIndex}";
    }//getLayerName(elem, bIncludeFunction)

    /// <summary>
    /// @brief user area name
    /// </summary>
    public string getUserAreaName(BrxQuantityDataArray quantityDataArray)
    {
      string str;
      var stringName = BrxUiStringResources.getString(BrxUiStringResources.EStrings.kCalculationResults_UserArea);

      string subareaName = null;

      // find free name
      int j = 1;
      int triedNumber;
      // Numbers are tried from 1 upward, and the first name not already used by a subarea is
      // returned. For example, with "<text> 1" and "<text> 2" taken, the loop returns "<text> 3".
      do
      {
        triedNumber = j;
        str = stringName + " " + j;

        bool found = false;
        int i = 0;
        int il = quantityDataArray.size();
        while (i < il)
        {
          var data = quantityDataArray.getAt(i) as BrxFoundationSlabLayerSubareaData;

          if (data != null)
          {
            subareaName = "";
            data.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kName, ref subareaName);
            // The comparison is case-sensitive, so a name differing only in case counts as free.
            if (string.Compare(str, subareaName) == 0)   // name already used
            {
              found = true;
              break;
            }
          }

          i++;
        }

        // name is free
        if (found == false)
        {
          break;
        }

        j++;
      }
      while (triedNumber != j && j > 0);

      // Once j overflows the loop ends and returns the last name tried, even if it is taken.
      return str;
    }//getUserAreaName(quantityDataArray)
    #endregion

    #region Properties

    /// <summary>
    /// @brief layer index
    /// </summary>
    public int LayerIndex
    {
      set
      {
        mnLayerIndex = value;
      }
      get
      {
        return mnLayerIndex;
      }
    }//LayerIndex

    /// <summary>
    /// @brief Is layer from origial part
    /// </summary>
    public bool IsFromOriginalPart
    {
      set
      {
        mbIsFromOriginalPart = value;
      }
      get
      {
        return mbIsFromOriginalPart;
      }
    }//IsFromOriginalPart

    /// <summary>
    /// @brief Is in place layer
    /// </summary>
    public bool IsInPlace
    {
      set
      {
        mbIsInPlace = value;
      }
      get
      {
        return mbIsInPlace;
      }
    }//IsInPlace

    /// <summary>
    /// @brief layer function
    /// </summary>
    public Byte LayerFunction
    {
      set
      {
        mLayerFunction = value;
      }
      get
      {
        return mLayerFunction;
      }
    }//LayerFunction

    /// <summary>
    /// @brief layer original part construction name
    /// </summary>
    public String PartConstruction
    {
      set
      {
        msPartConstruction = value;
      }
      get
      {
        return msPartConstruction;
      }
    }//PartConstruction

    /// <summary>
    /// @brief original part element
    /// </summary>
    public BrxElementId OriginalPartElement
    {
      get
      {
        // Returns the object owned by this layer itself; Dispose releases it together with the
        // layer.
        return mOriginalPartElement;
      }
    }//OriginalPartElement

    #endregion


    #region Dispose pattern

    /// <summary>
    /// @brief release managed resources of this class
    /// </summary>
    private void releaseResources()
    {
    }

    /// <summary>
    /// @breif Real dispose class
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // With disposing set, the local resources go first, then the base class, then the
      // original-part element id.
      if (disposing)
      {
        try
        {
          releaseResources();
        }
        finally
        {
          try
          {
            base.Dispose(true);
          }
          finally
          {
            // The nested finally disposes the original-part id even when the base Dispose throws.
            mOriginalPartElement.Dispose();
          }
        }
        return;
      }

      // Without disposing, only the base class cleans up, and the owned element id is left alone.
      base.Dispose(false);
    }
    #endregion //Dispose pattern
  } // class
} // namespace
