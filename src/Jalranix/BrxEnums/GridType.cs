/*
 * Three view layouts, list, grid and tree, numbered 0 to 2.
 */
namespace Jalranix.BrxEnums
{
  public enum GridType
  {
    kListView,
    kGridView,
    kTreeView
  }
}
