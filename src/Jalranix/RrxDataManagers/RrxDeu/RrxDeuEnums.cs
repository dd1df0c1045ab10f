namespace Jalranix.RrxDataManagers.RrxDeu
{
    // The German option records RrxManagerDeu answers for, by their index in the options array
    // (createData adds the wall record as Type 0 and the floor record as Type 1).
    public enum DeuComponents
    {
        kWallOpenings = 0,
        kFloorOpenings = 1
    }
}
