/*
 * Placement choices numbered 0 to 5, with kInvalid set apart at -2.
 */
namespace Jalranix.BrxEnums
{
  public enum Location
  {
    kInvalid = -2,
    kLeft = 0,
    kOnAxis,
    kRight,
    kMiddle,
    kFull,
    kInside
  }
}
