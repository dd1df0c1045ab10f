/*
 * Two curve kinds, line and arc, numbered 0 and 1.
 */
namespace Jalranix.BrxEnums
{
  public enum GeometryType
  {
    kLine,
    kArc
  }
}
