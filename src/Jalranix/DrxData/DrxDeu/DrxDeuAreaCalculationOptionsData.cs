/*
 * Holds four on/off flags with their thresholds for sub-room area, sub-room height, stair riser
 * count and niche depth, and carries them between fields, a property grid and stored values. The
 * constructor sets defaults converted through the current context's units. createProperties builds
 * four grid groups, setDataToDialog fills them, and getDataFromDialog writes the edited rows back
 * into the fields. setParameters appends the eight values in a fixed order, and getParameters
 * consumes them as strings in that same order. The group and row titles from DrxUiStringResources
 * are the keys shared by creation, filling and reading, while process hands the height threshold
 * to an algorithm context.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Exceptions;

using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxData.DrxDeu
{
   /// <summary>
   /// GuidAttribute gives the class a fixed GUID that stays the same across builds.
   /// </summary>
   [GuidAttribute("C90A06B9-B521-4e08-9557-F17EC25208DF")]
   public class DrxDeuAreaCalculationOptionsData : DrxCustomData
   {
      /// <summary>
      /// Thresholds are stored after the constructor's conversion; the dialog and persistence read
      /// and write these stored values unchanged.
      /// </summary>
      private double mdSubRoomAreaMin;
      private double mdSubRoomHeightMin;
      /// <summary>
      /// Riser count limit, an integer; the dialog limits it to 0..1000000, but its property setter
      /// does not.
      /// </summary>
      private int mStairRiserNumber;
      private double mdNichesHeightMin;
      private bool mbIgnoreSubRoomAreaMin;
      private bool mbIgnoreSubRoomHeightMin;
      private bool mbIgnoreStairRiserNumber;
      /// <summary>
      /// Paired with mdNichesHeightMin; in the grid it appears under the same PropIgnore label as
      /// the three ignore flags.
      /// </summary>
      private bool mbIncludeNichesGreater;

      public DrxDeuAreaCalculationOptionsData() : base()
      {
         // The tolerance object is alive only while the defaults are set and is disposed at the
         // end of the block.
         using (Jalranix.DrxUtils.DrxTolerance lTol = new Jalranix.DrxUtils.DrxTolerance(1e-12))
         {
            mnType = (int)Jalranix.DrxEnums.CustomDataType.kDataToMonitor;
            // Defaults are 0.1 for area, 1.5 for height, 3 risers and 0.13 for niche depth, the
            // three measures passed through the current context's units, with all four flags on.
            mdSubRoomAreaMin = Jalranix.DrxUtils.DrxContext.currentContext().units().convertMeterToFeetArea(0.1);
            mdSubRoomHeightMin = Jalranix.DrxUtils.DrxContext.currentContext().units().convertMeterToFeetLength(1.5);
            mStairRiserNumber = 3;
            mdNichesHeightMin = Jalranix.DrxUtils.DrxContext.currentContext().units().convertMeterToFeetLength(0.13);
            mbIgnoreSubRoomAreaMin = true;
            mbIgnoreSubRoomHeightMin = true;
            mbIgnoreStairRiserNumber = true;
            mbIncludeNichesGreater = true;
         }
      }

      /// <summary>
      /// Built during type initialization; the constructor calls DrxContext.currentContext(), so a
      /// context must be available then, and the defaults take that context's units.
      /// </summary>
      public static DrxDeuAreaCalculationOptionsData mDefaultData = new DrxDeuAreaCalculationOptionsData();

      /// <summary>
      /// Nothing of its own to release; the finally block makes sure base.Dispose(true) runs on the
      /// managed path.
      /// </summary>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         if (disposing)
         {
            try
            {
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
         {
            base.Dispose(false);
         }
      }

      /// <summary>
      /// Only kIgnoreSubRoomHeightMin is handled; every other process type returns kOk without
      /// touching data.
      /// </summary>
      public override Jalranix.DrxEnums.ResultStatus process(Jalranix.DrxEnums.ProcessType processType, Object data)
      {
         if (processType == Jalranix.DrxEnums.ProcessType.kIgnoreSubRoomHeightMin)
         {
            DrxAlgorithmContextData vCtxData = data as DrxAlgorithmContextData;

            if (vCtxData == null)
            {
               return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            // With the flag off the caller gets 0.0 as the height limit; with it on it gets the
            // stored minimum, so with the defaults mdValue becomes the converted 1.5.
            if (mbIgnoreSubRoomHeightMin == false)
            {
               vCtxData.mdValue = 0.0;
            }
            else
            {
               vCtxData.mdValue = mdSubRoomHeightMin;
            }

         }
         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      /// <summary>
      /// Returns a new instance with the constructor defaults, not a copy of this instance's
      /// values.
      /// </summary>
      public override Object createNew()
      {
         return new DrxDeuAreaCalculationOptionsData();
      }

      /// <summary>
      /// Kept with the area calculation's options in the project (kElementParameters): the
      /// options hand over the list of their values (the context's additional data), to which
      /// the four flags and thresholds are added, as getParameters reads them back.
      /// </summary>
      public override Jalranix.DrxEnums.ResultStatus setParameters(DrxPersistencyContext context)
      {
         // A null context, or additional data that is not a List<object>, gives kInvalidInput and
         // adds nothing.
         System.Collections.Generic.List<object> values = context?.AdditionalData as System.Collections.Generic.List<object>;
         if (values == null)
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         // Eight entries, each flag before its value, in the order area, height, riser count,
         // niche depth; getParameters depends on this exact order.
         values.AddRange(new object[] { mbIgnoreSubRoomAreaMin, mdSubRoomAreaMin, mbIgnoreSubRoomHeightMin, mdSubRoomHeightMin,
            mbIgnoreStairRiserNumber, mStairRiserNumber, mbIncludeNichesGreater, mdNichesHeightMin });
         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      /// <summary>
      /// Reads what setParameters adds from the queue of the stored values (the context's
      /// additional data); kNotFound, the values unchanged, when they are not there.
      /// </summary>
      public override Jalranix.DrxEnums.ResultStatus getParameters(DrxPersistencyContext context)
      {
         System.Collections.Generic.Queue<string> values = context?.AdditionalData as System.Collections.Generic.Queue<string>;
         // Fewer than eight queued strings leave every field unchanged; strings beyond the eighth
         // stay in the queue for the next reader.
         if (values == null || values.Count < 8)
            return Jalranix.DrxEnums.ResultStatus.kNotFound;
         // Numbers are parsed with the invariant culture, so decimals use a dot, as in "1.5",
         // whatever the user's locale.
         System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
         // A string that bool.Parse or the numeric parsers reject throws FormatException after the
         // earlier fields have already been assigned.
         mbIgnoreSubRoomAreaMin = bool.Parse(values.Dequeue());
         mdSubRoomAreaMin = double.Parse(values.Dequeue(), invariant);
         mbIgnoreSubRoomHeightMin = bool.Parse(values.Dequeue());
         mdSubRoomHeightMin = double.Parse(values.Dequeue(), invariant);
         mbIgnoreStairRiserNumber = bool.Parse(values.Dequeue());
         mStairRiserNumber = int.Parse(values.Dequeue(), invariant);
         mbIncludeNichesGreater = bool.Parse(values.Dequeue());
         mdNichesHeightMin = double.Parse(values.Dequeue(), invariant);
         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      public override Jalranix.DrxEnums.ResultStatus createProperties(DrxPropertiesContext context)
      {
         if (context == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }
         DrxPropertyArrayArray vProps = context.Properties;
         bool add = context.Add;
         if (vProps == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }
         // Rows run on across the four groups: group 1 uses 0 and 1, group 2 uses 2 and 3, group 3
         // uses 4 and 5, and group 4 uses 6 and 7.
         int lPos = 0; //The position in the datagridview to insert a new line

         DrxPropertyArray pa = null;
         // Each group is a yes/no Ignore row followed by its threshold row; the group title is
         // also the key that setDataToDialog and getDataFromDialog look up.
         vProps.createPropertyArray(ref pa, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByArea), 3);
         if (pa != null)
         {
            DrxPropertyUtil.createPropertyStringListYesNo(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), pa, 0, false);

            // Set only inside this branch, so if the first group is not created the next group
            // starts at row 0.
            lPos = 2;
            DrxPropertyBase p;
            p = DrxPropertyFloat.createProperty(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAreaMin), pa, 1, Units.kArea, false);
            // Both ends are inclusive (kLeftClosedRightClosed), so 0 and 1000000 are accepted;
            // validator and error provider are linked both ways before the range is attached to
            // the property.
            DrxDataValidationFloatRange vAreaRange = new DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, true, Units.kArea);
            DrxErrorProvider lEp1 = new DrxErrorProvider();
            vAreaRange.ErrorProvider = lEp1;
            lEp1.Validator = vAreaRange;
            p.ValidationArray.add(vAreaRange, p);
         }

         vProps.createPropertyArray(ref pa, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByHeight), 4);
         if (pa != null)
         {
            DrxPropertyUtil.createPropertyStringListYesNo(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), pa, lPos++, false);

            // lPos1 takes the value row and lPos moves past it; when the first group exists that
            // is 3 for the value and 4 for the next group.
            int lPos1 = lPos++;
            DrxPropertyBase p;
            p = DrxPropertyFloat.createProperty(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightMin), pa, lPos1, Units.kLength, false);
            DrxDataValidationFloatRange vHeightRange = new DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, true, Units.kLength);
            DrxErrorProvider lEp1 = new DrxErrorProvider();
            vHeightRange.ErrorProvider = lEp1;
            lEp1.Validator = vHeightRange;
            p.ValidationArray.add(vHeightRange, p);
         }

         vProps.createPropertyArray(ref pa, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByRiserNumber), 5);
         if (pa != null)
         {
            DrxPropertyUtil.createPropertyStringListYesNo(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), pa, lPos++, false);

            int lPos1 = lPos++;
            DrxPropertyBase p;
            p = DrxPropertyInteger.createProperty(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropRiserNumberMin), pa, (Int32)lPos1, false);
            // Same inclusive 0..1000000 check as the float rows, but as an integer range with
            // generic units.
            DrxDataValidationIntRange vRiserRange = new DrxDataValidationIntRange((Int32)0, (Int32)1000000, ValidationRangeType.kLeftClosedRightClosed, true, Units.kGeneric);
            DrxErrorProvider lEp1 = new DrxErrorProvider();
            vRiserRange.ErrorProvider = lEp1;
            lEp1.Validator = vRiserRange;
            p.ValidationArray.add(vRiserRange, p);
         }

         vProps.createPropertyArray(ref pa, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByNicheDepth), 6);
         if (pa != null)
         {
            // lPos is not advanced in the last group; the value row uses lPos + 1.
            DrxPropertyUtil.createPropertyStringListYesNo(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), pa, lPos, false);

            DrxPropertyBase p;
            p = DrxPropertyFloat.createProperty(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropNicheDepthMin), pa, (Int32)lPos + 1, Units.kLength, false);
            DrxDataValidationFloatRange vNicheDepthRange = new DrxDataValidationFloatRange(0.0, 1000000.0, ValidationRangeType.kLeftClosedRightClosed, true, Units.kLength);
            DrxErrorProvider lEp1 = new DrxErrorProvider();
            vNicheDepthRange.ErrorProvider = lEp1;
            lEp1.Validator = vNicheDepthRange;
            p.ValidationArray.add(vNicheDepthRange, p);
         }

         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      public override Jalranix.DrxEnums.ResultStatus setDataToDialog(DrxPropertiesContext context)
      {
         // lPar is reused for every value row and disposed when the method returns.
         using (DrxPropertyParameters lPar = new DrxPropertyParameters())
         {
            if (context == null)
            {
               return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            DrxPropertyArrayArray vProps = context.Properties;
            bool vAdd = context.Add;

            if (vProps == null)
            {
               return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
            }

            DrxPropertyArray vPropArray = null;

            // A group not found by its title is skipped, so a grid missing a group still gets the
            // others filled.
            vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByArea));

            if (vPropArray != null)
            {
               DrxPropertyUtil.setPropertyValueStringListYesNo(mbIgnoreSubRoomAreaMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray, vAdd);

               // lUserInput is 1 exactly when the ignore flag is off, and the comparison hands
               // setFloatValue true in that case; with the default flag on it gets false.
               byte lUserInput = (Byte)(mbIgnoreSubRoomAreaMin ? 0 : 1);
               lPar.setFloatValue(mdSubRoomAreaMin, vAdd, lUserInput == 1, false, null);
               DrxPropertyBase.setPropertyValue(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAreaMin), vPropArray, lPar);
            }

            vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByHeight));
            if (vPropArray != null)
            {

               DrxPropertyUtil.setPropertyValueStringListYesNo(mbIgnoreSubRoomHeightMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray, vAdd);
               byte lUserInput = (Byte)(mbIgnoreSubRoomHeightMin ? 0 : 1);
               lPar.setFloatValue(mdSubRoomHeightMin, vAdd, lUserInput == 1, false, null);
               DrxPropertyBase.setPropertyValue(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightMin), vPropArray, lPar);
            }

            vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByRiserNumber));
            if (vPropArray != null)
            {
               DrxPropertyUtil.setPropertyValueStringListYesNo(mbIgnoreStairRiserNumber, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray, vAdd);
               byte lUserInput = (Byte)(mbIgnoreStairRiserNumber ? 0 : 1);
               lPar.setIntValue(mStairRiserNumber, vAdd, lUserInput == 1, false, null);
               DrxPropertyBase.setPropertyValue(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropRiserNumberMin), vPropArray, lPar);
            }

            vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByNicheDepth));
            if (vPropArray != null)
            {
               // The niche group puts mbIncludeNichesGreater into its Ignore row and derives the
               // third setFloatValue argument from it, like the other groups.
               DrxPropertyUtil.setPropertyValueStringListYesNo(mbIncludeNichesGreater, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray, vAdd);
               byte lUserInput = (Byte)(mbIncludeNichesGreater ? 0 : 1);
               lPar.setFloatValue(mdNichesHeightMin, vAdd, lUserInput == 1, false, null);
               DrxPropertyBase.setPropertyValue(Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropNicheDepthMin), vPropArray, lPar);
            }
         }

         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      public override Jalranix.DrxEnums.ResultStatus getDataFromDialog(DrxPropertiesContext context)
      {
         DrxPropertyArray vPropArray = null;
         if (context == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         DrxPropertyArrayArray vProps = context.Properties;

         if (vProps == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         // Reading needs the grid itself, unlike setDataToDialog, which only checks the property
         // collection.
         if (vProps.DataGridView == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByArea));

         if (vPropArray != null)
         {
            // kOk and kNotModified both go on; any other status is returned at once, leaving
            // fields from earlier rows and groups already overwritten.
            ResultStatus vStatus = DrxPropertyUtil.getPropertyValueStringListYesNo(ref mbIgnoreSubRoomAreaMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }
            vStatus = DrxPropertyFloat.getPropertyValue(ref mdSubRoomAreaMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropAreaMin), vPropArray, true);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }

         }

         vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByHeight));
         if (vPropArray != null)
         {
            ResultStatus vStatus = DrxPropertyUtil.getPropertyValueStringListYesNo(ref mbIgnoreSubRoomHeightMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }
            vStatus = DrxPropertyFloat.getPropertyValue(ref mdSubRoomHeightMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropHeightMin), vPropArray, true);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }

         }

         vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByRiserNumber));
         if (vPropArray != null)
         {
            ResultStatus vStatus = DrxPropertyUtil.getPropertyValueStringListYesNo(ref mbIgnoreStairRiserNumber, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }
            // Reads into the int field through DrxPropertyInteger, matching the integer property
            // that createProperties creates.
            vStatus = DrxPropertyInteger.getPropertyValue(ref mStairRiserNumber, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropRiserNumberMin), vPropArray, true);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }

         }

         vProps.getPropertyArray(ref vPropArray, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropGroupIgnoreByNicheDepth));
         if (vPropArray != null)
         {
            ResultStatus vStatus = DrxPropertyUtil.getPropertyValueStringListYesNo(ref mbIncludeNichesGreater, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropIgnore), vPropArray);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }
            vStatus = DrxPropertyFloat.getPropertyValue(ref mdNichesHeightMin, Jalranix.DrxUi.DrxUiStringResources.getString(Jalranix.DrxUi.DrxUiStringResources.EStrings.kAreaCalculationOptions_PropNicheDepthMin), vPropArray, true);
            switch (vStatus)
            {
               case Jalranix.DrxEnums.ResultStatus.kOk:
               case Jalranix.DrxEnums.ResultStatus.kNotModified:
                  //No Error
                  //No Warnings - no such indication
                  break;
               default:
                  return vStatus;
            }
         }

         // Groups that were not found leave their fields as they were.
         return Jalranix.DrxEnums.ResultStatus.kOk;
      }

      public override Jalranix.DrxEnums.ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
      {
         // Checks only that the property sits in an array inside a collection bound to a grid; no
         // field is changed and no other row is updated.
         if (propertyModified == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         if (propertyModified.Parent == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         if (propertyModified.Parent.Parent == null)
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }

         if (propertyModified.Parent.Parent.DataGridView != null)
         {
            return Jalranix.DrxEnums.ResultStatus.kOk;
         }
         else
         {
            return Jalranix.DrxEnums.ResultStatus.kInvalidInput;
         }
      }

      /// <summary>
      /// The public accessors bypass the dialog's 0..1000000 validation and store any value as
      /// given.
      /// </summary>
      public double SubRoomAreaMin
      {

         get { return mdSubRoomAreaMin; }
         set { mdSubRoomAreaMin = value; }
      }

      public double SubRoomHeightMin
      {

         get { return mdSubRoomHeightMin; }
         set { mdSubRoomHeightMin = value; }
      }

      public int StairRiserNumber
      {

         get { return mStairRiserNumber; }
         set { mStairRiserNumber = value; }
      }

      public double NichesHeightMin
      {

         get { return mdNichesHeightMin; }
         set { mdNichesHeightMin = value; }
      }

      public bool IgnoreSubRoomAreaMin
      {
         // MarshalAs U1 marshals the bool as a single byte when it crosses into unmanaged code.
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbIgnoreSubRoomAreaMin; }
         [param: MarshalAs(UnmanagedType.U1)]
         set { mbIgnoreSubRoomAreaMin = value; }
      }

      public bool IgnoreSubRoomHeightMin
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbIgnoreSubRoomHeightMin; }
         [param: MarshalAs(UnmanagedType.U1)]
         set { mbIgnoreSubRoomHeightMin = value; }
      }

      public bool IgnoreStairRiserNumber
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbIgnoreStairRiserNumber; }
         [param: MarshalAs(UnmanagedType.U1)]
         set { mbIgnoreStairRiserNumber = value; }
      }

      public bool IncludeNichesGreater
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get { return mbIncludeNichesGreater; }
         [param: MarshalAs(UnmanagedType.U1)]
         set { mbIncludeNichesGreater = value; }
      }
   }
}
