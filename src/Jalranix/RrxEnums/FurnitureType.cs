namespace Jalranix.RrxEnums
{
    /// <summary>
    /// Furniture-like element categories numbered 0 to 12 without gaps, so looping from kFirst (an
    /// alias of kCasework) to below kSize, 13, visits each one; kInvalid is -1.
    /// </summary>
    public enum FurnitureType
    {
        kInvalid = -1,
        kFirst = 0,
        kCasework = 0,
        kElectricalEquipment = 1,
        kElectricalFixtures = 2,
        kEntourage = 3,
        kFurniture = 4,
        kFurnitureSystems = 5,
        kLightningFixtures = 6,
        kMechanicalEquipment = 7,
        kParking = 8,
        kPlanting = 9,
        kPlumbingFixtures = 10,
        kSite = 11,
        kSpecialityEquipment = 12,
        kSize = 13
    }
}
