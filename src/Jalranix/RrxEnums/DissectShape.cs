/*
 * Shape classes for dissection as power-of-two flags, so several can be combined; 0 is the unknown
 * shape.
 */
namespace Jalranix.RrxEnums
{
    public enum DissectShape
    {
        kDisUnknownShape = 0,
        kDisTriangle = 1,
        kDisRightTriangle = 2,
        kDisSquare = 4,
        kDisRectangle = 8,
        kDisParallelogram = 16,
        kDisRhombus = 32,
        kDisTrapezoid = 64,
        kDisCircleSegment = 128
    }
}
