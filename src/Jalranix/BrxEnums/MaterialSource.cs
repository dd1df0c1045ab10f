/*
 * Material origin, by element (0) or custom (1), with kInvalid at -1.
 */
namespace Jalranix.BrxEnums
{
  public enum MaterialSource
  {
    kInvalid = -1,
    kByElement,
    kCustom
  }
}
