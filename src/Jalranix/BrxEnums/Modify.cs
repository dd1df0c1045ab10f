/*
 * Change kinds with explicit values: none 0, create 1, modify 2 and erase 3.
 */
namespace Jalranix.BrxEnums
{
  public enum Modify
  {
    kNone = 0,
    kCreate = 1,
    kModify = 2,
    kErase = 3
  }
}
