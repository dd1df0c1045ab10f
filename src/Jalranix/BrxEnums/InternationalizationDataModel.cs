/*
 * Two data model choices, standard custom and field array, numbered 0 and 1.
 */
namespace Jalranix.BrxEnums
{
  public enum InternationalizationDataModel
  {
    kStandardCustom,
    kFieldArray
  }
}
