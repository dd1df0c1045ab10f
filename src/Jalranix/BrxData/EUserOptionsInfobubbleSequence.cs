/*
 * Two values, kHost then kMaterials, numbered 0 and 1.
 */
namespace Jalranix.BrxData
{
  public enum EUserOptionsInfobubbleSequence
  {
    kHost,
    kMaterials
  }
}
