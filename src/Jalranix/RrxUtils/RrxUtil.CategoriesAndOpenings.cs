/*
 * Classifies Revit elements by built-in category, compares two elements parameter by parameter,
 * turns link instance names into display strings, builds opening boundary curves and normals,
 * works out shaft opening elevations, and wraps a few Revit API calls whose exceptions are
 * swallowed. Each category predicate first returns false for a null element, and most also return
 * false for an element with no category; the rest compare the category's integer id with
 * BuiltInCategory values cast to int. extractLinkInfo, getFormatedLinkInstanceName and
 * createAdaptiveFamily read the document through RrxContext.currentContext(), so a current context
 * must exist before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


#region Namespaces
#endregion

namespace Jalranix.RrxUtils
{
  public partial class RrxUtil : RrxUtilDb
  {
    /// <summary>
    /// True for either the architectural or the structural column category; the element's own
    /// category is the only thing compared.
    /// </summary>
    public static Boolean isColumnorStructColumn(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns);
    }


    /// <summary>
    /// Matches only the room separation line category, so other room-bounding elements such as
    /// walls return false here.
    /// </summary>
    public static Boolean isRoomBoundary(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoomSeparationLines);
    }


    /// <summary>
    /// Accepts an element whose own category is windows, and also one for which isOfSubcategory
    /// reports the windows category.
    /// </summary>
    public static Boolean isWindow(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
        isOfSubcategory(elem, BuiltInCategory.OST_Windows));
    }


    /// <summary>
    /// Same two-way test as isWindow, using the doors category instead.
    /// </summary>
    public static Boolean isDoor(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
        isOfSubcategory(elem, BuiltInCategory.OST_Doors));
    }


    public static Boolean isReveal(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Reveals);
    }

    /// <summary>
    /// The test is against OST_Cornices only; no other category counts as a sweep here.
    /// </summary>
    public static Boolean isSweep(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Cornices);
    }


    /// <summary>
    /// Furniture, specialty equipment and plumbing fixtures qualify, but any element for which
    /// isElementMarkingTag returns true is excluded even when its category matches, e.g. a plumbing
    /// fixture that is a marking tag gives false.
    /// </summary>
    public static Boolean isFurnitureElement(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (
        (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Furniture ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SpecialityEquipment ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures) && !isElementMarkingTag(elem));
    }


    /// <summary>
    /// Checks the element's own category against 26 model categories and excludes marking tags as
    /// isFurnitureElement does; unlike isWindow and isDoor, isOfSubcategory is not consulted, so
    /// only a direct category match counts.
    /// </summary>
    public static Boolean isComponentElement(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (
        (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Casework ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalEquipment ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ElectricalFixtures ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Entourage ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Furniture ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FurnitureSystems ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_LightingFixtures ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Mass ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_MechanicalEquipment ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Parking ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Planting ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Site ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SpecialityEquipment ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Topography ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
          elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows) && !isElementMarkingTag(elem));
    }


    /// <summary>
    /// Compares the exact runtime type with Group, so a subclass of Group would not match; no
    /// category check is made.
    /// </summary>
    public static Boolean isGroupElement(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      return (elem.GetType() == typeof(Group));
    }

    /// <summary>
    /// The opening predicates that follow each test a single opening category, except
    /// isWallOpening, which accepts both the arc wall and straight wall rectangular opening
    /// categories.
    /// </summary>
    public static Boolean isShaftOpening(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ShaftOpening);
    }


    public static Boolean isCeilingOpening(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CeilingOpening);
    }


    public static Boolean isFloorOpening(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FloorOpening);
    }


    public static Boolean isRoofOpening(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoofOpening);
    }


    public static Boolean isWallOpening(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_ArcWallRectOpening ||
        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_SWallRectOpening);
    }

    /// <summary>
    /// A null elem fails the FamilyInstance cast and returns false, so no separate null check is
    /// needed before the cast.
    /// </summary>
    public static Boolean isGenericModelOpening(Element elem)
    {
      FamilyInstance pFamInstance = elem as FamilyInstance;
      if (pFamInstance == null)
      {
        return false;
      }

      // An instance counts as hosted when it has a host, or when isElementInPlace says it is an
      // in-place element even without a host.
      bool bHosted = (pFamInstance.Host == null) ? false : true;
      if (isElementInPlace(elem))
      {
        bHosted = true;
      }

      return ((pFamInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel ||
        isOfSubcategory(elem, BuiltInCategory.OST_GenericModel)) && // Generic model opening check
        bHosted);
      }

    /// <summary>
    /// Matches individual framing members; framing systems have their own category, tested by
    /// isStructuralFramingSystem.
    /// </summary>
    public static Boolean isStructuralFraming(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
    }

    public static Boolean isStructuralFramingSystem(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingSystem); 
    }

    public static Boolean isCurtainWallPanel(Element elem)
    {
      // Invalid element
      if (elem == null)
      {
        return false;
      }

      // No Category
      if (elem.Category == null)
      {
        return false;
      }

      return (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallPanels); 
    }

    /// <summary>
    /// Walks only elem1's parameters and looks each up on elem2, so a parameter that exists only on
    /// elem2 is never compared. Read-only parameters are skipped. When famManager is given,
    /// parameters it does not define by name are skipped too. bConsiderOnlyDoubleAndInteger skips
    /// string and ElementId parameters.
    /// </summary>
    public static Boolean elementsAreEqualByParameters(Element elem1, Element elem2, Boolean bConsiderOnlyDoubleAndInteger, FamilyManager famManager)
    {
      // Invalid element
      if (elem1 == null)
      {
        return false;
      }

      // Invalid element
      if (elem2 == null)
      {
        return false;
      }

      // If exactly one element has a null parameter set, neither branch runs and the method ends
      // by returning false.
      if (elem1.Parameters == null && elem2.Parameters == null)
      {
        // Both are unavailable
        return true;
      }
      else if (elem1.Parameters != null && elem2.Parameters != null)
      {
        foreach (Parameter param1 in elem1.Parameters)
        {
          if (param1 == null)
          {
            continue;
          }

          if (param1.IsReadOnly)
          {
            continue;
          }

          if (famManager != null && famManager.get_Parameter(param1.Definition.Name) == null)
          {
            continue;
          }

          // The lookup uses param1's Definition, and a parameter missing on elem2 makes the
          // elements unequal at once.
          Parameter param2 = elem2.get_Parameter(param1.Definition);
          if (param2 == null)
          {
            return false;
          }

          switch (param1.StorageType)
          {
            case Autodesk.Revit.DB.StorageType.Integer:
              if (param1.AsInteger() != param2.AsInteger())
              {
                return false;
              }
              break;

            case Autodesk.Revit.DB.StorageType.Double:
              // Doubles go through RrxUtilDb.isEqual rather than ==, so the result follows that
              // helper's comparison.
              if (!RrxUtilDb.isEqual(param1.AsDouble(), param2.AsDouble()))
              {
                return false;
              }
              break;

            case Autodesk.Revit.DB.StorageType.String:
              if (!bConsiderOnlyDoubleAndInteger)
              {
                // string.Compare returns 0 when both values are null, so two unset string
                // parameters compare as equal.
                if (string.Compare(param1.AsString(), param2.AsString()) != 0)
                {
                  return false;
                }
              }
              break;

            case Autodesk.Revit.DB.StorageType.ElementId:
              if (!bConsiderOnlyDoubleAndInteger)
              {
                ElementId elemId1 = param1.AsElementId();
                ElementId elemId2 = param2.AsElementId();
                
                // Two null ids count as equal; a null id against a non-null one makes the elements
                // unequal.
                if (elemId1 == null && elemId2 != null)
                {
                  return false;
                }

                if (elemId1 != null && elemId2 == null)
                {
                  return false;
                }

                if (elemId1 != null && elemId2 != null)
                {
                  if (elemId1.Compare(elemId2) != 0)
                  {
                    return false;
                  }
                }
              }
              break;
          }
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Splits the instance name on its last two " : " separators. For a name "A : B : C" the last
    /// segment is dropped to give "A : B", the link name becomes "B" (the +3 skips the
    /// three-character separator) and the project name becomes "A". The name needs at least two
    /// separators; with fewer, a LastIndexOf returns -1 and a Substring call throws.
    /// </summary>
    public static ResultStatus extractLinkInfo(RevitLinkInstance linkInstance, ref string strProjectName, ref string strLinkName)
    {
      if (linkInstance == null)
      {
        return ResultStatus.kInvalidInput;
      }

      string strName = linkInstance.Name;

      int nIndex = strName.LastIndexOf(" : ");
      strName = strName.Substring(0, nIndex);

      nIndex = strName.LastIndexOf(" : ");
      strLinkName = strName.Substring(nIndex + 3);

      strProjectName = strName.Substring(0, strName.LastIndexOf(" : "));

      ElementId linkInstanceTypeId = linkInstance.GetTypeId();
      if (linkInstanceTypeId != null)
      {
        RevitLinkType linkType = RrxContext.currentContext().document().GetElement(linkInstanceTypeId) as RevitLinkType;
        if (linkType != null)
        {
          // A nested link gets its instance id appended so that two nested copies of the same link
          // get different names, e.g. "B (12345)".
          if (linkType.IsNestedLink)
          {
            strLinkName += " (" + linkInstance.Id.IntegerValue.ToString() + ")";
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Drops only the last " : " segment, so "A : B : C" becomes "A : B"; a null instance gives an
    /// empty string, and a name with no separator makes Substring throw.
    /// </summary>
    public static String getFormatedLinkInstanceName(RevitLinkInstance linkInstance)
    {
      if (linkInstance == null)
      {
        return "";
      }

      string LinkName = linkInstance.Name;

      int nIndex = LinkName.LastIndexOf(" : ");
      LinkName = LinkName.Substring(0, nIndex);

      ElementId linkInstanceTypeId = linkInstance.GetTypeId();
      if (linkInstanceTypeId != null)
      {
        RevitLinkType linkType = RrxContext.currentContext().document().GetElement(linkInstanceTypeId) as RevitLinkType;
        if (linkType != null)
        {
          if (linkType.IsNestedLink)
          {
            LinkName += " (" + linkInstance.Id.IntegerValue.ToString() + ")";
          }
        }
      }

      return LinkName;
    }

    /// <summary>
    /// Generic model openings return kNotImplementable before the Opening cast, and any other
    /// non-Opening returns kInvalidInput. pCurves is cleared and reused if given, otherwise
    /// created. A rectangular opening is rebuilt from its two diagonal corners and the host wall's
    /// location curve; any other opening copies its boundary curves. Every curve and the normal are
    /// put through pTransform when one is given.
    /// </summary>
    public static ResultStatus getOpeningBoundaryCurves(Element pOpeningElem, Element pHost, Transform pTransform, ref CurveArray pCurves, ref XYZ pNormal)
    {
      if (pOpeningElem == null)
      {
        return ResultStatus.kInvalidInput;
      }

      if (isGenericModelOpening(pOpeningElem))
      {
        return ResultStatus.kNotImplementable;
      }

      // Cast to Opening element
      Opening pOpening = pOpeningElem as Opening;
      if (pOpening == null)
      {
        return ResultStatus.kInvalidInput;
      }

      // Begin extract the boundary curves
      if (pCurves != null)
      {
        pCurves.Clear();
      }
      else
      {
        pCurves = new CurveArray();
      }

      // Only the rectangular branch needs pHost, because the missing two corners are found from
      // the wall's direction.
      if (pOpening.IsRectBoundary)
      {
        // Pickup the 2 points that define it
        IList<XYZ> boundryRect = pOpening.BoundaryRect;
        if (boundryRect == null || boundryRect.Count == 0)
        {
          return ResultStatus.kFail;
        }


        if (pHost == null)
        {
          return ResultStatus.kInvalidInput;
        }

        // The normal will be the cross product of the location curve and the opening vector: 
        //    +------------*----------------+
        //     |           |                 \
        //      \          *                  \
        //     W \         | N                  \  W
        //        \        *                     \
        //         \       |                    H \
        //          \      *                       \
        //           \     | W                       \
        //            \    *                          \
        //             +---------*----------------------+
        //                    L
        XYZ opening_normal = null;
        Curve locCurve = null;
        // The host's location curve must be an Arc or a Line, or the method returns kFail.
        RrxGeometryUtils.getWallLocationCurve(pHost, ref locCurve);
        if (locCurve == null)
        {
            return ResultStatus.kFail;
        }

        XYZ locCurveNormal = XYZ.Zero;
        XYZ opening_direction = XYZ.Zero; // CrossProduct(LC, N) = W

        Arc arc = locCurve as Arc;
        if (arc != null)
        {
            locCurveNormal = arc.Normal;
            // For a curved wall the arc's normal is the vertical axis, and crossing it with the
            // corner diagonal gives the horizontal direction of the opening face.
            opening_direction = locCurveNormal.CrossProduct(boundryRect[1] - boundryRect[0]);

        }
        else
        {
             Line tLocCurveAsLine = locCurve as Line;
             // A non-arc location curve is cast to Line. Any other curve type leaves
             // tLocCurveAsLine null and fails.
             if (tLocCurveAsLine == null)
             {
                 return ResultStatus.kFail;
             }
             // Worked example for a straight wall from (0,0,0) to (10,0,0) with corners (2,0,1)
             // and (5,0,4): the diagonal is (3,0,3), opening_direction is (3,0,3)x(10,0,0) =
             // (0,30,0), and locCurveNormal is (10,0,0)x(0,30,0) = (0,0,300), which normalizes to
             // (0,0,1).
             opening_direction = (boundryRect[1] - boundryRect[0]).CrossProduct(tLocCurveAsLine.GetEndPoint(1) - tLocCurveAsLine.GetEndPoint(0));
             locCurveNormal = (tLocCurveAsLine.GetEndPoint(1) - tLocCurveAsLine.GetEndPoint(0)).CrossProduct(opening_direction);


        }
        opening_direction = opening_direction.Normalize();
        locCurveNormal = locCurveNormal.Normalize();

        // Appends corner index 2 by projecting the diagonal onto locCurveNormal from corner 0; in
        // the example that is (0,0,1)*3 + (2,0,1) = (2,0,4).
        boundryRect.Add(locCurveNormal * locCurveNormal.DotProduct(boundryRect[1] - boundryRect[0]) + boundryRect[0]);

        // opening_normal alligns with locationCurve_normal: the normal we want:
        opening_normal = opening_direction.CrossProduct(locCurveNormal).Normalize();

        // If we are adding this point to the vector, 
        // our bounding curve can be directly formed from the boundryRect points.
        boundryRect.Add(opening_normal * opening_normal.DotProduct(boundryRect[1] - boundryRect[0]) + boundryRect[0]);
        Line newLine = null;


        // The edges run 0 to 2 to 1 to 3 and back to 0, so they form a closed loop around the
        // rectangle rather than crossing it diagonally.
        RrxGeometryUtils.createNewLine(boundryRect[0], boundryRect[2], ref newLine);
        if (pTransform != null)
        {
            newLine = newLine.CreateTransformed(pTransform) as Line;
        }

        if (newLine != null)
        {
            pCurves.Append(newLine);
        }

        RrxGeometryUtils.createNewLine(boundryRect[2], boundryRect[1], ref newLine);
        if (pTransform != null)
        {
            newLine = newLine.CreateTransformed(pTransform) as Line;
        }

        if (newLine != null)
        {
            pCurves.Append(newLine);
        }

        RrxGeometryUtils.createNewLine(boundryRect[1], boundryRect[3], ref newLine);
        if (pTransform != null)
        {
            newLine = newLine.CreateTransformed(pTransform) as Line;
        }

        if (newLine != null)
        {
            pCurves.Append(newLine);
        }

        RrxGeometryUtils.createNewLine(boundryRect[3], boundryRect[0], ref newLine);
        if (pTransform != null)
        {
            newLine = newLine.CreateTransformed(pTransform) as Line;
        }

        if (newLine != null)
        {
            pCurves.Append(newLine);
        }

        // The normal comes from the corners 0, 2 and 1 in untransformed coordinates, and is then
        // put through pTransform like the curves are.
        pNormal = (boundryRect[0] - boundryRect[2]).CrossProduct(boundryRect[1] - boundryRect[2]).Normalize();
        if (pTransform != null)
        {
            pNormal = pTransform.OfVector(pNormal).Normalize();
        }

          return ResultStatus.kOk;
      }
      else
      {
        // In this branch the normal comes from the curves after transformation, so no separate
        // OfVector step is needed.
        pNormal = null;

        XYZ start_point = null;
        XYZ end_point = null;
        XYZ direction = null;

        foreach (Curve boundaryCurve in pOpening.BoundaryCurves)
        {
          Curve curve = boundaryCurve;
          if (pTransform != null)
          {
            curve = curve.CreateTransformed(pTransform);
          }

          if (curve != null)
          {
            pCurves.Append(curve);
          }

          // Retrieve Normal from the Arc
          if (pNormal == null)
          {
            Arc arc = curve as Arc;
            if (arc != null)
            {
              pNormal = arc.Normal;
            }
            else
            {
              if (curve.IsBound)
              {
                if (start_point == null)
                {
                  start_point = curve.GetEndPoint(0);
                }
                else
                {
                  if (end_point == null)
                  {
                    end_point = curve.GetEndPoint(0);
                  }
                  else
                  {
                    if (direction == null)
                    {
                      direction = curve.GetEndPoint(0);

                      pNormal = (start_point - end_point).CrossProduct(direction - end_point).Normalize();
                   }
                  }
                }
              }
            }
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the wall height parameters off the opening. Bottom is base level elevation plus base
    /// offset. Top is the top level elevation plus top offset, or, when no top level is set, bottom
    /// plus unconnected height. Both outputs start at 0, so a missing parameter adds nothing, and
    /// kOk is returned in every case.
    /// </summary>
    public static ResultStatus getShaftTopAndBotttomElevation(Element opening, ref double dShaftOpeningTopElevation, ref double dShaftOpeningBottomElevation)
    {
      dShaftOpeningTopElevation = 0.0;
      dShaftOpeningBottomElevation = 0.0;

      // Get the bottom constraint
      Parameter pBottomConstraintParam = opening.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
      if (pBottomConstraintParam != null)
      {
        Element pBottomConstraintElem = RrxElementId.getElement(pBottomConstraintParam.AsElementId());
        // The exact-type check accepts only a Level object itself, and any other element leaves
        // the elevation at 0.
        if (pBottomConstraintElem != null && pBottomConstraintElem.GetType() == typeof(Level))
        {
          Level pBottomLevel = pBottomConstraintElem as Level;
          if (pBottomLevel != null)
          {
            dShaftOpeningBottomElevation = pBottomLevel.ProjectElevation;
          }
        }
      }

      // The offset
      Parameter pBottomOffsetParam = opening.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
      if (pBottomOffsetParam != null)
      {
        dShaftOpeningBottomElevation += pBottomOffsetParam.AsDouble();
      }

      // Get the top constraint
      Parameter pUnconnectedHeightParam = opening.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
      if (pUnconnectedHeightParam != null)
      {
        Element pTopConstraintElem = RrxElementId.getElement(pUnconnectedHeightParam.AsElementId());
        if (pTopConstraintElem != null && pTopConstraintElem.GetType() == typeof(Level))
        {
          Level pTopLevel = pTopConstraintElem as Level;
          if (pTopLevel != null)
          {
            dShaftOpeningTopElevation = pTopLevel.ProjectElevation;
                 
            Parameter pHeightOffsetFromUcParam = opening.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);
            if (pHeightOffsetFromUcParam != null)
            {
              dShaftOpeningTopElevation += pHeightOffsetFromUcParam.AsDouble();
            }
          }
        }
        else
        {
          // This branch relies on the bottom elevation already being final, which is why the
          // bottom is computed first; e.g. base level 10, offset 2 and unconnected height 12 give
          // bottom 12 and top 24.
          Parameter pUnconnectedHeightParam2 = opening.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
          if (pUnconnectedHeightParam2 != null)
          {
            dShaftOpeningTopElevation = pUnconnectedHeightParam2.AsDouble() + dShaftOpeningBottomElevation;
          }
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Clamps n into [nMin, nMax] in place: with nMin 1 and nMax 5, 7 becomes 5, 0 becomes 1 and 3
    /// is left unchanged.
    /// </summary>
    public static void checkRange(int nMin, int nMax, ref int n)
    {
      int nVal = n;
      if (nVal < nMin)
      {
        n = nMin;
      }
      else if (nVal > nMax)
      {
        n = nMax;
      }
    }


    /// <summary>
    /// Creates an adaptive component instance in the current document and then moves its placement
    /// points, in the order GetInstancePointElementRefIds returns them, to the entries of ptList. A
    /// null symbol returns null. Any exception is swallowed and whatever instance already exists is
    /// returned, so the result may be created but not fully positioned.
    /// </summary>
    public static FamilyInstance createAdaptiveFamily(List<XYZ> ptList, FamilySymbol famSym)
    {
      FamilyInstance pInst = null;
      if (famSym == null)
      {
        return null;
      }
  
      try
      {
        pInst = AdaptiveComponentInstanceUtils.CreateAdaptiveComponentInstance(
          RrxContext.currentContext().document(), famSym);

        // Fetch the id list of the placement points
        if (pInst != null)
        {
          IList<ElementId> ptRefIds = AdaptiveComponentInstanceUtils.GetInstancePointElementRefIds(pInst);

          // Please note that improper adaptive component faimly will cause this function to fail
          if (ptRefIds != null)
          {
            int nCounter = 0;
            foreach (ElementId pPtId in ptRefIds)
            {
              ReferencePoint pPt = (ReferencePoint)RrxContext.currentContext().document().GetElement(pPtId);
              if (pPt != null)
              {
                // Extra placement points reuse the last list entry: three points and two positions
                // give ptList[0], ptList[1], ptList[1]. An empty ptList clamps the index to -1,
                // the indexer throws, and the catch returns the unpositioned instance.
                if (nCounter > ptList.Count - 1)
                {
                  nCounter = ptList.Count - 1;
                }

                // Set the new position
                pPt.Position = ptList[nCounter];
                ++nCounter;
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return pInst;
    }


    /// <summary>
    /// Returns null for a null wall or when reading CurtainGrid throws; otherwise it returns
    /// whatever the property gives.
    /// </summary>
    public static CurtainGrid getWallCurtainGrid(Wall wall)
    {
      CurtainGrid pGrid = null;
      if (wall == null)
      {
        return null;
      }

      try
      {
        pGrid = wall.CurtainGrid;
      }
      catch (Exception)
      {
      }

      return pGrid;
    }

    // Returns true if the given ElementId has been initialized to a valid Id
    public static Boolean isValidElementId(ElementId elemId)
    {
      // A null id is also treated as invalid; a non-null id is invalid only when Compare with
      // InvalidElementId returns 0.
      Boolean bRet = true;
      if (elemId == null)
      {
        return false;
      }

      if (elemId.Compare(ElementId.InvalidElementId) == 0)
      {
        bRet = false;
      }

      return bRet;
    }

    /// <summary>
    /// Returns null both for a null grid and when GetPanelIds throws, so callers cannot tell those
    /// cases apart from the result.
    /// </summary>
    public static ICollection<ElementId> getCurtainGridPanelIds(CurtainGrid curtainGrid)
    {
      ICollection<ElementId> panelids = null;
      if (curtainGrid == null)
      {
        return null;
      }

      // Obtain the panels created by curtain grid
      try
      {
        panelids = curtainGrid.GetPanelIds();
      }
      catch (Exception)
      {
      }

      return panelids;
    }
  }
}
