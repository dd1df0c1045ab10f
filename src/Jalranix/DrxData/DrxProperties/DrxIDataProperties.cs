/*
 * Declares the contracts for data edited in a property dialog: a data object creates its
 * properties, fills the dialog, reads it back and reacts to each modified property. An editor
 * supplies current data, sub-dialogs and sub-data, and a validator checks raw input. Every call
 * reports a ResultStatus.
 */
using System.Windows.Forms;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData.DrxProperties
{
   /// <summary>
   /// Data object whose values are shown and edited as properties in a dialog
   /// </summary>
   public interface DrxIDataProperties : DrxIData
   {
      /// <summary>
      /// An implicit public method in an implementing class satisfies both the hidden inherited
      /// member and this redeclaration.
      /// </summary>
      new int CompareTo(object obj, int context);
      new int CompareTo(object obj);
      new object getDataId(int context);
      new object createNew();
      new void copyFrom(object obj, int context);
      ResultStatus createProperties(DrxPropertiesContext context);
      ResultStatus setDataToDialog(DrxPropertiesContext context);
      ResultStatus getDataFromDialog(DrxPropertiesContext context);
      ResultStatus onPropertyModified(DrxPropertyBase propertyModified);
   }

   public interface DrxIDataPropertiesEditor
   {
      ResultStatus getCurrentData(ref DrxIDataProperties data);
      ResultStatus startSubdialog(object value);
      /// <summary>
      /// The ref result lets the editor return a value alongside the status.
      /// </summary>
      ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result);
      ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr);
   }

   public interface DrxIDataValidation
   {
      /// <summary>
      /// The ref parameter carries the interpreted form of the value back to the caller.
      /// </summary>
      ResultStatus validate(object value, ref object interpretedValue);
   }
}
