/*
 * Holds four measurements (length, height, perimeter and area), each starting at zero.
 */
namespace BuildingBook;

class trussGeometryData_t
{
    public double Length = 0.0, Height = 0.0, Perimeter = 0.0, Area = 0.0;
}
