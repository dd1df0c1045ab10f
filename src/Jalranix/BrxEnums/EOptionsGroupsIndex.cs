namespace Jalranix.BrxEnums
{
  public enum EOptionsGroupsIndex
  {
    // A window's own group follows the group of the fields it shares with doors and openings
    // (index 0), as theirs do.
    kGeneral = 1
  }
}
