/*
 * Actions add, edit and delete at 0 to 2, with kNone at -1.
 */
namespace Jalranix.BrxEnums
{
  public enum Operations
  {
    kNone = -1,
    kAdd = 0,
    kEdit = 1,
    kDelete = 2
  }
}
