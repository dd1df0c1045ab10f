/*
 * Three kinds, instance, complete data and cached, numbered 0 to 2.
 */
namespace Jalranix.BrxEnums
{
  public enum NewDataType
  {
    kNewInstance,
    kNewCompleteData,
    kNewCached
  }
}
