using System;
using System.Runtime.InteropServices;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Geom = Autodesk.Revit.DB;
using AppSvc = Autodesk.Revit.ApplicationServices;
using System.Collections.Generic;
using Jalranix;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxUtils
{
    ////////////////////////////////////////////////////////////////////////
    /// \ingroup BrxUtils
    /// class BrxUtil
    
    /// \details the class provides services to check nad check if an Element - the base class of all the model elements 
    //+ in the Revit project. The call provides methods to compress and decompress unique Ids of model elements. 
    //+ In Revit all model elements have unique ids. Because all the ids are in Revit of fixed byte length, 
    //+ the uniqueIds can be compressed for storing them (e.g. in the Brx-Data) into a .brx file.
    /// \remarks For Revit .NET SDK documentation see [Revit .NET SDK documentation, Autodesk.Revit](https://apidocs.co/apps/revit/2019.2/).
    ////////////////////////////////////////////////////////////////////////
    public partial class BrxUtil : BrxUtilDb
    {
        //+ converts an ElementArray containing Autodesk.Revit.DB.Element objects 
        //+ in a string containing the uniqueIds of these objects.
        //+ \param elements is the input ElementArray
        //+ \param str is the output string
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertElementArrayToString(ElementArray elements, ref string str)
        {
            if (elements == null) 
            {
                return ResultStatus.kInvalidInput;
            }
            // The caller must pass a non-null string even though it is overwritten. An empty array
            // gives an empty string.
            if (str == null) 
            {
                return ResultStatus.kInvalidInput;
            }

            ResultStatus eStatus = ResultStatus.kOk;
            bool bFirst = true;
            str = string.Empty;

            foreach(Autodesk.Revit.DB.Element element in elements)
            {
                // Null entries are skipped, so they leave no empty slot in the string.
                if (element == null) continue;

                if (!bFirst)
                    str += ';';
                
                str += compressUniqueId(element.UniqueId);
                bFirst = false;
            }
            
            return eStatus;
        }

        //+ converts a string containing the uniqueIds of Autodesk.Revit.DB.Element objects 
        //+ in a ElementArray
        //+ \param str is the input string
        //+ \param elements is the output ElementArray
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertStringToElementArray(string str, ElementArray elements)
        {
            if ( str == null ) 
            {
                return ResultStatus.kInvalidInput;
            }
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }

            int iEqual;
            int iStart = 0;

            // The output array is always cleared first. An empty input string gives an empty
            // array.
            elements.Clear();

            int length = str.Length;

            if (0 < length)
            {
                do
                {
                    // Ids are separated by ';', the separator that convertElementArrayToString
                    // writes.
                    iEqual = str.IndexOf(';', iStart);
                    if(iEqual != -1)
                    {
                        iEqual = iEqual;
                    }
                    else
                    {
                        iEqual = length;
                    }

                    // Pieces whose id no longer resolves to an element are dropped without notice,
                    // so the result can hold fewer elements than the string has ids.
                    Autodesk.Revit.DB.Element ele = BrxElementId.getElement(decompressUniqueId(str.Substring(iStart, iEqual - iStart)));
                    
                    if (ele != null)
                    {
                        elements.Append(ele);
                    }
                    
                    iStart = iEqual + 1;

                } while (iStart < length);
            }
            
            return ResultStatus.kOk;
        }
        
        //+ converts an BrxIntArray containing integer objects 
        //+ in a string containing the values of this objects.
        //+ \param elements is the input BrxIntArray
        //+ \param str is the output string
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertIntListToString(BrxIntArray elements, ref string str)
        {
            if (elements == null) 
            {
                return ResultStatus.kInvalidInput;
            }
            if (str == null) 
            {
                return ResultStatus.kInvalidInput;
            }

            bool bFirst = true;
            str = string.Empty;

            // Values are joined with ", ", which convertStringToIntList relies on when it skips
            // two characters per separator.
            foreach (int it in elements)
            {
                if (!bFirst)
                    str += ", ";
                
                str = str + Convert.ToString(it);
                bFirst = false;
            }
             
            return ResultStatus.kOk;
        }

        //+ converts a string containing the int objects  
        //+ in an BrxIntArray
        //+ \param str is the input string
        //+ \param elements is the output BrxIntArray
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertStringToIntList(string str, BrxIntArray elements)
        {
 
            if ( str == null ) 
            {
                return ResultStatus.kInvalidInput;
            }
            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }

            int iComma;
            int iStart = 0;

            // The output list is always cleared first, so an empty input string gives an empty
            // list.
            elements.Clear();

            int length = str.Length;

            if (0 < length)
            {
                do
                {
                    iComma = str.IndexOf(',', iStart);
                    
                    if(iComma != -1)
                    {
                        iComma = iComma;
                    }
                    else
                    {
                        iComma = length;
                    }
                    
                    // Convert.ToInt32 throws on any piece that is not an integer, so a malformed
                    // list ends in an exception rather than a status.
                    int value = Convert.ToInt32(str.Substring(iStart, iComma - iStart));
                    elements.Add(value);
                    
                    // Skips the comma and the space after it, so the input must use the ", "
                    // separator that convertIntListToString writes. For example "3, 17, 42" gives
                    // 3, 17 and 42.
                    iStart = iComma + 2;
                
                } while (iStart < length);
            }
            
            return ResultStatus.kOk;
        }

        //+ find all views that are of type objecType. the ast of views is returned in the view variable.
        //+ \param objectType is the input variable that contains the Type class variable of the class 
        //+        that should be searched for.
        //+ \param views is the output variable that contains all the found Revit views
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus getFilteredViews(Type objectType, ref ViewSet views)
        {
            // A null set is created. Found views are added to an existing set without clearing it.
            if (views == null)
            {
                views = BrxContext.currentContext().application().Create.NewViewSet();
            }
            
            FilteredElementIterator iterator = new FilteredElementCollector(BrxContext.currentContext().document())
                .OfClass(objectType)
                .GetElementIterator();

            if (iterator == null)
            {
                return ResultStatus.kNotFound;
            }

            iterator.Reset();
            
            if(iterator.MoveNext())
            {
                do
                {
                    // objectType must be a View class. For other types pView is null.
                    Autodesk.Revit.DB.View pView = iterator.Current as Autodesk.Revit.DB.View;

                    // Only printable views are collected.
                    if (pView.CanBePrinted)
                    {
                        views.Insert(pView);
                    }
                } while (iterator.MoveNext());
            }
            
            return ResultStatus.kOk;
        }
        
        //+ find first floorplan view with given elevation height 
        //+ \param height is the input double 
        //+ \param view is the output view
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus getFirstFloorPlanViewByHeight(double height, ref Autodesk.Revit.DB.View view)
        {
            BrxArray viewElevationArray = BrxViewsManager.instance().getViewElevationArray();

            if (viewElevationArray == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (viewElevationArray.size() == 0)
            {
                return ResultStatus.kNotFound;
            }

            double devHeight = 0.0;
            bool bSuspectViewExists = false;
            int iViewId;
            bool bIsEqual = false;
            int iSize=0;
            // -1 marks that no candidate has been chosen yet.
            int firstFloor = -1;

            iSize = viewElevationArray.size();
            
            for (iViewId = 0; iViewId < iSize; iViewId++)
            {
                BrxIntDoubleId tempViewHeight = viewElevationArray.getAt(iViewId) as BrxIntDoubleId;

                if (tempViewHeight != null)
                {
                    
                    // A view at exactly the requested height wins. Among several such views, the
                    // one with the lower Id1 is kept, unless the kept view is a floor plan with no
                    // level, in which case it is replaced.
                    if(compare(tempViewHeight.Id2, height) == CompareStatus.kEquals)
                    {
                        if ((firstFloor < 0) || ((firstFloor > 0) && (tempViewHeight.Id1 < firstFloor)) ||
                            isEqual(devHeight, height) == false || bSuspectViewExists == true)
                        {
                            firstFloor = tempViewHeight.Id1;
                            devHeight = tempViewHeight.Id2;
                            bSuspectViewExists = viewIsSiteSuspect(BrxElementId.getElement(firstFloor) as Autodesk.Revit.DB.View);
                            bIsEqual = true;
                            continue;
                        }
                    }
                    // With no exact match yet, the best candidate moves toward the requested
                    // height. If the kept height is above it, any lower height replaces it. If the
                    // kept height is below it, a height still below the request but closer
                    // replaces it. For example, with heights 6, 0 and 3 in that order and a
                    // request of 4, the picks go 6, then 0, then 3.
                    if(bIsEqual == false)
                    {
                        if ((firstFloor < 0) ||
                            ((compare(devHeight ,height) == CompareStatus.kBigger) && (compare(tempViewHeight.Id2, devHeight) == CompareStatus.kSmaller)) ||
                            ((compare(devHeight, height) == CompareStatus.kSmaller) && (compare(tempViewHeight.Id2, height) == CompareStatus.kSmaller) && (compare(tempViewHeight.Id2, devHeight) == CompareStatus.kBigger)) ||
                            (isEqual(devHeight, tempViewHeight.Id2) == true && (bSuspectViewExists == true || tempViewHeight.Id1 < firstFloor)))
                        {
                            firstFloor = tempViewHeight.Id1;
                            devHeight = tempViewHeight.Id2;
                            bSuspectViewExists = viewIsSiteSuspect(BrxElementId.getElement(firstFloor) as Autodesk.Revit.DB.View);
                        }
                    }
                }
            }
            
            // firstFloor stays -1 only if no entry was a BrxIntDoubleId. In that case the view
            // comes from looking up id -1.
            view = BrxElementId.getElement(firstFloor) as Autodesk.Revit.DB.View;
            
            return ResultStatus.kOk;
        }
                
        /// <summary>
        /// Marks a floor-plan view whose level parameter holds no valid level. Such views lose ties
        /// in getFirstFloorPlanViewByHeight.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool viewIsSiteSuspect(Autodesk.Revit.DB.View view)
        {
            if ((view != null) && (view.IsTemplate == false) && (view.ViewType == ViewType.FloorPlan))
            {
                ViewPlan plan = view as ViewPlan;

                if (plan == null)
                {
                    return false;
                }

                Parameter pParameter = plan.get_Parameter(BuiltInParameter.PLAN_VIEW_LEVEL);

                // A missing parameter counts as not suspect. Only an explicit invalid level id
                // makes the view suspect.
                if (pParameter != null && pParameter.AsElementId() == ElementId.InvalidElementId)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
            
        //+ Converts a Revit edge in a Revit curve
        //+ \param edge is the input variable that contains the Revit Edge
        //+ \param face is the input variable that contains the Revit Face
        //+ \param curve is the output variable that contains the Revit Curve
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertEdgeToCurve(Edge edge, Face face, ref Autodesk.Revit.DB.Curve curve)
        {
            if (edge == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            // With a face, the curve is oriented along that face's edge loop. Without one, the
            // edge's own direction is used.
            if(face != null)
            {
                curve = edge.AsCurveFollowingFace(face);
            }
            else
            {
                curve = edge.AsCurve();
            }
            
            return ResultStatus.kOk;
        }

        //+ Converts a Revit edgeArray in a Revit curveArray
        //+ \param edges is the input variable that contains the Revit EdgeArray
        //+ \param face is the input variable that contains the Revit Face
        //+ \param curves is the output variable that contains the Revit CurveArray
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertEdgeArrayToCurveArray(EdgeArray edges, Face face, ref CurveArray curves)
        {
            if (edges == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            // Unlike the array-of-arrays version, an existing target is always cleared here.
            if(curves == null)
            {
                curves = new CurveArray();
            }
            else
            {
                curves.Clear();
            }
            
            if(curves == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Geom.Curve curve = null;
            
            foreach(Edge edge in edges)
            {
                // Edges that yield no curve are skipped, so the curve count can be less than the
                // edge count.
                if(convertEdgeToCurve(edge, face, ref curve) == ResultStatus.kOk && curve != null)
                {
                    curves.Append(curve);
                }
            }
                        
            return ResultStatus.kOk;
        }
                
        //+ Converts a Revit EdgeArrayArray in a Revit CurveArrayArray
        //+ \param edges is the input variable that contains the Revit EdgeArrayArray 
        //+ \param face is the input variable that contains the Revit Face
        //+ \param bClearCurveArray is an indicator if  the Revit CurveArray variable has to be cleared before it will be filled with new data.
        //+ \param curves is the output variable that contains the Revit CurveArrayArray variable
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertEdgeArrayArrayToCurveArrayArray(EdgeArrayArray edges, Face face, [MarshalAs(UnmanagedType.U1)] bool bClearCurveArray, ref CurveArrArray curves)
        {
            if (edges == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A null target is created. An existing one keeps its contents unless bClearCurveArray
            // is set, so the result can be appended to an earlier one.
            if (curves == null)
            {
                curves = new CurveArrArray();
            }
            else if (bClearCurveArray)
            {
                curves.Clear();
            }

            if (curves == null)
            {
                return ResultStatus.kInvalidInput;
            }
                       
            CurveArray curveArray = null;
            
            foreach(EdgeArray edgeArray in edges)
            {
                // Reset on each pass so that convertEdgeArrayToCurveArray creates a fresh
                // CurveArray. Reusing the one already appended would clear it and refill it with
                // the next loop's curves.
                curveArray = null;
                if(convertEdgeArrayToCurveArray(edgeArray, face, ref curveArray) == ResultStatus.kOk && curveArray != null)
                {
                    curves.Append(curveArray);
                }
            }
                
            return ResultStatus.kOk;
        }

        //+ Converts a Revit wallFunction variable in a string value
        //+ \param wallFunc is the input variable that contains the Revit wallfunction variable to be converted 
        //+ \param str is the output variable that contains the Revit function name in string format.
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertWallFunctionToString(Geom.WallFunction wallFunc, ref string str)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Values not listed fall through to a fixed English marker, not a resource string.
            if (wallFunc == WallFunction.Interior)
            {
                str = resourceManager.getString("WallFunction_Interior");
            }
            else if (wallFunc == WallFunction.Exterior)
            {
                str = resourceManager.getString("WallFunction_Exterior");
            }
            else if (wallFunc == WallFunction.Foundation)
            {
                str = resourceManager.getString("WallFunction_Foundation");
            }
            else if (wallFunc == WallFunction.Retaining)
            {
                str = resourceManager.getString("WallFunction_Retaining");
            }
            else if (wallFunc == WallFunction.Soffit)
            {
                str = resourceManager.getString("WallFunction_Soffit");
            }
            else if (wallFunc == WallFunction.Coreshaft)
            {
                str = resourceManager.getString("WallFunction_Coreshaft");
            }
            else
            {
                str = "UnKnOwN WaLlFuNcTiOn";
            }
                        
            return ResultStatus.kOk;
        }

        public static ResultStatus convertFloorFunctionToString(int floorFunc, ref string str)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            // 0 stands for interior and 1 for exterior. Any other value gets the fixed unknown
            // text.
            if (floorFunc == 0)
            {
                str = resourceManager.getString("FloorFunction_Interior");
            }
            else if (floorFunc == 1)
            {
                str = resourceManager.getString("FloorFunction_Exterior");
            }
            else
            {
                str = "UnKnOwN FlOoRfUnCtIoN";
            }
            return ResultStatus.kOk;
        }

       //+ Converts a Revit Autodesk.Revit.DB.MaterialFunctionAssignment variable in a string value 
       //+ \param elem is the input Revit variable of type Autodesk.Revit.DB.Element
       //+ \param layerFunc input Revit MaterialFunctionAssignment variable that have to be converted to a string
       //+ \param str is the output variable containing the value of the input conversion result in a string format 
       //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertMaterialFunctionToString(Autodesk.Revit.DB.Element elem, MaterialFunctionAssignment layerFunc, ref string str)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            // Elements whose type is not a host-object type (walls, floors and similar with
            // layers) get an empty string. A null element skips this check.
            if (elem != null && getElementType(elem) as HostObjAttributes == null)
            {
                str = "";
                return ResultStatus.kOk;
            }
            
            if(layerFunc == MaterialFunctionAssignment.None)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_None");
            }
            else if(layerFunc == MaterialFunctionAssignment.Structure)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Structure");
            }
            else if(layerFunc == MaterialFunctionAssignment.Substrate)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Substrate");
            }
            else if(layerFunc == MaterialFunctionAssignment.Insulation)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Insulation");
            }
            else if(layerFunc == MaterialFunctionAssignment.Finish1)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Finish1");
            }
            else if(layerFunc == MaterialFunctionAssignment.Finish2)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Finish2");
            }
            else if(layerFunc == MaterialFunctionAssignment.Membrane)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_Membrane");
            }
            else if(layerFunc == MaterialFunctionAssignment.StructuralDeck)
            {
                str = resourceManager.getString("MaterialFunctionAssignment_StructuralDeck");
            }
            else
            {
                str = "UnKnOwN MaTeRiAlAsSiGnMeNt FuNcTiOn";
            }
            
            return ResultStatus.kOk;
        }

        //+ Converts a Revit StuctuarlWalluzsage variable in a string value 
        //+ \param usage is the input variable that contains the Revit StuctuarlWalluzsage value to be converted
        //+ \param str is the output variable containing the value of the input conversion result in a string format 
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus convertStructuralWallUsageToString(StructuralWallUsage usage, ref string str)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (usage == StructuralWallUsage.NonBearing)
            {
                str = resourceManager.getString("StructuralWallUsage_NonBearing");
            }
            else if (usage == StructuralWallUsage.Bearing)
            {
                str = resourceManager.getString("StructuralWallUsage_Bearing");
            }
            else if (usage == StructuralWallUsage.Shear)
            {
                str = resourceManager.getString("StructuralWallUsage_Shear");
            }
            else if (usage == StructuralWallUsage.Combined)
            {
                str = resourceManager.getString("StructuralWallUsage_Combined");
            }
            else
            {
                str = "UnKnOwN StRuCtUrAl WaLl UsAgE";
            }
            
            return ResultStatus.kOk;
        }

        public static ResultStatus convertSlabStructuralToString(int structural, ref string str)
        {
            BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase);
            if (resourceManager == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Only 0 means non-structural. Every other value reads as structural.
            if (structural == 0)
            {
                str = resourceManager.getString("SlabStructural_No");
            }
            else
            {
                str = resourceManager.getString("SlabStructural_Yes");
            }
            return ResultStatus.kOk;
        }

        //+ Searches in ElementArray given as parameter for a given Element  
        //+ \param elems is the input variable that contains the Elements in which the input element has to be found
        //+ \param elem is the input variable that contains the element that has to be found
        //+ \returns index of element if found in given ElementArray, -1  otherwise 
        public static int contains(Autodesk.Revit.DB.ElementArray elems, Autodesk.Revit.DB.Element elem)
        {
            if (elems == null)
            {
                return -1;
            }

            if (elem == null)
            {
                return -1;
            }

            int size = elems.Size;
            for (int i = 0; i < size; i++)
            {
                // Unlike find, this indexes directly and does not skip null entries.
                if (elems[i].Id == elem.Id)
                {
                    return i;
                }
            }
            return -1;
        }

        //+ adds all elements of the were not in the given elementArray  to it  
        //+ \param elems is the input/output variable that contains the elements in which the input elements should be added
        //+ \param elems2 is the input variable that contains the elements that should be added
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus addUnique(ElementArray elems, ElementArray elems2)
        {
            if(elems == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elems2 == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            foreach (Element current in elems2)
            {
                if (current == null)
                {
                    continue;
                }
                
                // Per-element statuses such as Duplicated are ignored. The overall result is
                // Succeeded.
                ResultStatus status = addUnique(elems, current);
            }
            
            return ResultStatus.kOk;
        }

        //+ if input element is not already in elements it will be added 
        //+ \param elems is the input/output variable that contains the elements in which the input element should be added
        //+ \param elem is the input variable that contains the element that should be added
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus addUnique(ElementArray elems, Autodesk.Revit.DB.Element elem)
        {
            if (elems == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            // Returns Duplicated instead of appending when an element with the same Id is present.
            if (contains(elems, elem) >= 0)
            {
                return ResultStatus.kAlreadyInList;
            }

            elems.Append(elem);
            return ResultStatus.kOk;
        }
        
        //+ copies every element (clone)  of the second array to the first one. 
        //+ If the fist array is null a new one will be created
        //+ \param arrTo is the input/output variable that contains the elements in which the input elements should be added and later on the result
        //+ \param arrFrom is the input variable that contains the elements that should be added
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus copy(ref CurveArrArray arrTo, CurveArrArray arrFrom)
        {
            CurveArray tempCurveArray = null;

            // A null target is created. An existing target is appended to and not cleared.
            if (arrTo == null)
            {
                arrTo = new CurveArrArray();
                if (arrTo == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }
            if (arrFrom == null)
            {
                return ResultStatus.kInvalidInput;
            }
        
            foreach(CurveArray tempArray in arrFrom)
            {
                if (tempArray == null) continue;

                // Reset so that each inner copy builds a new CurveArray instead of appending to
                // the previous one.
                tempCurveArray = null;
                ResultStatus status = copy(ref tempCurveArray, tempArray);
                if (tempCurveArray == null) continue;

                arrTo.Append(tempCurveArray);
            }
            return ResultStatus.kOk;
        }

        //+ copies every element (clone)  of the second array to the first one. 
        //+ If the fist array is null a new one will be created
        //+ \param arrTo is the input/output variable that contains the elements in which the input elements should be added and later on the result
        //+ \param arrFrom is the input variable that contains the elements that should be added
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus copy(ref CurveArray arrTo, CurveArray arrFrom)
        {
            Geom.Curve curve;

            if (arrTo == null)
            {
                arrTo = new CurveArray();
                if (arrTo == null)
                {
                    return ResultStatus.kInvalidInput;
                }
            }
            if (arrFrom == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            foreach(Geom.Curve tempArray in arrFrom)
            {
                if (tempArray == null) continue;

                // Each curve is cloned, so the target shares no curve objects with the source.
                curve = tempArray.Clone();
                if (curve == null) continue;

                arrTo.Append(curve);
            }

            return ResultStatus.kOk;
        }

        //+ Removes a given element from given elements (input)  
        //+ \param elems is the input/output variable that contains the elements from which the input element has to be removed
        //+ \param elem is the input variable that contains the element that should be removed 
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus remove(ElementArray elems, Autodesk.Revit.DB.Element elem)
        {
            if (elems == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (elem == null)
            {
                return ResultStatus.kInvalidInput;
            }
            ElementArray keptElems = null;
            ElementArray tempElems = new ElementArray();
            bool bReturn = false;
            ResultStatus status;
            try
            {
                keptElems = tempElems;
                // Rebuilds the array without every entry whose Id matches, so all duplicates of
                // elem are removed. Null entries are also dropped.
                foreach (Element current in elems)
                {
                    if (current == null) continue;

                    if (current.Id != elem.Id)
                    {
                        keptElems.Append(current);
                    }
                }
                // The caller's array object is kept and refilled, so references to it stay valid.
                elems.Clear();
                status = copy(elems, keptElems);
                bReturn = true;
            }
            finally
            {
                if (!bReturn)
                {
                    keptElems.Dispose();
                }
            }
            keptElems.Dispose();
            
            return status;
        }

        //+ checks if a given family already exists in the project
        //+ \param familyName is the input variable that contains the name of family that should be searched for
        //+ \returns true if the family is found, false otherwise
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isFamilyLoaded(string familyName)
        {
            Family family = null; 
            return (byte)(isFamilyLoaded(familyName, ref family) == ResultStatus.kOk ? 1 : 0) != 0;
        }
    
        //+ loads a given family
        //+ \param libraryPath is the input variable that contains the path to the family library 
        //+ \param fileName is the input variable that contains the name of the family that should be loaded
        //+ \param family is the output variable where the family is stored if the loading operation is successful
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        //+ \remarks in order to specify the library path a file loacation in the highest library folder
        //+ \remarks has to be removed or added because this file location is automatically added to the library path
        public static ResultStatus loadFamily(string libraryPath, string fileName, ref Family family)
        {
            if (libraryPath == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (fileName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            string file;
            ResultStatus status;
            
            // A family that is already in the project is returned as is and no file is read.
            status = isFamilyLoaded(fileName, ref family);
            if(status != ResultStatus.kOk)
            {
                IDictionary<string, string> pathDictionary = BrxContext.currentContext().application().GetLibraryPaths();
                if (pathDictionary == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // Without this named library entry the family cannot be located, and NotFound is
                // returned.
                if (!pathDictionary.ContainsKey("Buildingbook Library"))
                {
                    return ResultStatus.kNotFound;
                }

                // The path is built by plain concatenation, so libraryPath must carry its own
                // separators and end with one before fileName.
                file = pathDictionary["Buildingbook Library"];  

                file += libraryPath;
                file += fileName;
            
                status = loadFamily(file, ref family);
            }
                
            return status;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool loadFamily(string libraryPath, string fileName)
        {
            Family family = null;
            return (byte)(loadFamily(libraryPath, fileName, ref family) == ResultStatus.kOk ? 1 : 0) != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool loadFamily(string fileName)
        {
            Family family = null;
            return (byte)(loadFamily(fileName, ref family) == ResultStatus.kOk ? 1 : 0) != 0;
        }

        //+ gets the annotation types of an other type that are stored in the project
        //+ \param familyName is the input variable that contains the type family name  
        //+ \param types is the output variable where the found elements are stored
        //+ \returns ResultStatus::Success if successful, otherwise an appropriate error status
        public static ResultStatus getFamilyAnnotationTypes(string familyName, ElementArray types)
        {
            if(familyName == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (types == null)
            {
                return ResultStatus.kInvalidInput;
            }
             
            if ((BrxContext.currentContext().application() != null) && (BrxContext.currentContext().document() != null))
            {
                // The output is cleared only when a document is available. Otherwise it is left
                // untouched and NotFound is returned.
                types.Clear();

                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(BrxContext.currentContext().document());
                
                if (filteredElementCollector == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                ICollection<ElementId> alltypes = filteredElementCollector.OfClass(typeof(FamilySymbol)).ToElementIds();
                
                if (alltypes == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                foreach(ElementId it in alltypes)
                {
                    if (it == null) continue;

                    // Only annotation symbol types pass. Other family symbols with the same family
                    // name are ignored.
                    AnnotationSymbolType type = BrxElementId.getElement(it) as AnnotationSymbolType;
                    if (type == null) continue;

                    if (type.Family == null) continue;

                    if (familyName == type.Family.Name)
                    {
                        types.Append(type);
                    }

                }
                          
                // An empty result is reported as NotFound, not as success.
                if(types.Size != 0)
                {
                    return ResultStatus.kOk;
                }

                return ResultStatus.kNotFound;
            }
            return ResultStatus.kNotFound;
        }
        
        //+ Transforms a Revit degree (double) value to a radian value (double)
        //+ \param angle is the input variable that contains the Revit degree value which should be transformd into a radian value 
        //+ \returns the Revit radian value
        public static double transformToRadian(double angle)
        {
            // For example, 90 degrees gives about 1.5708.
            return ((angle * 3.1415926535897931) / 180.0);
        }

        //+ Checks if two elementArrays contain the same elements
        //+ \param elems1 is the input variable with the first revit elementArray
        //+ \param elems2 is the input variable with the second revit elementArray
        //+ \returns true if both arrays have the same size and every element of elems1 is found in elems2, false otherwise
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool equals(ElementArray elems1, ElementArray elems2)
        {
            if (elems1 == null)
            {
                return false;
            }
            if (elems2 == null)
            {
                return false;
            }
            if (elems1.Size != elems2.Size)
            {
                return false;
            }

            // Only presence is checked, so repeated ids are not counted. Together with the size
            // check, the arrays must have equal length.
            foreach (Element tempElem in elems1)
            {
                if (find(elems2, tempElem) < 0)
                {
                    return false;
                }
            }

            return true;
        }
        
        //+ Searches in the elems for the element that is given with elem
        //+ \param elems is the input variable with a revit elementArray variable in which the element should be searched 
        //+ \param elem is the input variable for a revit elementElement variable that should be searched
        //+ \returne the index value of the element in elems if the element was found, -1 Id element was not found.
        public static int find(ElementArray elems, Autodesk.Revit.DB.Element elem)
        {
            if (elems == null)
            {
                return -1;
            }
            if (elem == null)
            {
                return -1;
            }
            
            int pos = -1;
            
            // pos counts null entries too, so the index matches the array position.
            foreach (Element tempElem in elems)
            {
                pos++;
                if (tempElem == null) continue;

                if (tempElem.Id == elem.Id)
                {
                    return pos;
                }
            }
            
            return -1;
        }
        
        //+ function to get XYZ-Handle class for a given xyz class
        public static void getXYZHandle(Geom.XYZ xyz, ref Geom.XYZ xyzHandle)
        {
            // Builds a new XYZ with the same coordinates instead of sharing the input object.
            xyzHandle = new Geom.XYZ(xyz.X, xyz.Y, xyz.Z);
        }
              
        //+ function to check if two lines are parallel
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isParallel(Geom.Curve firstLine, Geom.Curve seccondLine)
        {
            // Only the endpoints are used, so for a curved line this tests its chord direction.
            Geom.XYZ firstDirection = firstLine.GetEndPoint(0) - firstLine.GetEndPoint(1);
            Geom.XYZ secondDirection = seccondLine.GetEndPoint(0) - seccondLine.GetEndPoint(1);

            // A zero-length cross product means the directions are parallel or opposite.
            return firstDirection.CrossProduct(secondDirection).IsZeroLength();
        }

        //+ function to check if two XYZ vectors are perpendicular
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPerpendicular(Geom.XYZ v0, Geom.XYZ v1)
        {
            return arePerpendicular(v0, v1);
        }

        //+ function to check if two vectors are perpendicular
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool arePerpendicular(Geom.XYZ v1, Geom.XYZ v2)
        {
            double dotProduct = v1.DotProduct(v2);
            // isZero applies a tolerance, so nearly perpendicular vectors also count.
            return isZero(dotProduct);
        }

        //+ function to check if two curves are perpendicular on each other
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPerpendicular(Geom.Curve firstLine, Geom.Curve seccondLine)
        {
            Geom.XYZ firstDirection = firstLine.GetEndPoint(0) - firstLine.GetEndPoint(1);
            Geom.XYZ secondDirection = seccondLine.GetEndPoint(0) - seccondLine.GetEndPoint(1);

            return arePerpendicular(firstDirection, secondDirection);
        }

        public static void dbgMessage(string str)
        {
        }        
    }
}
