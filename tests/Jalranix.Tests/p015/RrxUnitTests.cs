/*
 * Tests RrxUnitConverter.parseStringToUnit. It reads a number written in one unit and hands it
 * back in another unit of the same type, through an unmanaged double slot reached by reflection.
 * The tests check length, area and volume scaling and two failure statuses.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p015
{
    public class RrxUnitTests
    {
        // parseStringToUnit takes a double*; reflection passes it as an IntPtr.
        private static ResultStatus parse(string str, string unit, string toUnit, Units type, ref double value)
        {
            // The 8-byte unmanaged slot receives the result, and the finally block frees it even
            // if Invoke throws.
            IntPtr val = Marshal.AllocHGlobal(sizeof(double));
            try
            {
                object status = typeof(RrxUnitConverter).GetMethod("parseStringToUnit")
                    .Invoke(new RrxUnitConverter(), new object[] { str, val, unit, toUnit, type });
                // Reading the slot as Int64 and reinterpreting the bits recovers the double
                // without unsafe code.
                value = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(val));
                return (ResultStatus)status;
            }
            finally
            {
                Marshal.FreeHGlobal(val);
            }
        }

        [Fact]
        public void StringInOneUnitIsReadInAnotherOfTheSameType()
        {
            double value = 0;
            Assert.Equal(ResultStatus.kOk, parse("3", "Meter", "cm", Units.kLength, ref value));
            Assert.Equal(300.0, value, 6);
            Assert.Equal(ResultStatus.kOk, parse("2", "m^2", "ft^2", Units.kArea, ref value));
            // 1 m is about 3.28084 ft, so 1 m² is about 10.7639 ft², and 2 m² is about 21.5278
            // ft².
            Assert.Equal(21.5278208, value, 6);
            // An area target unit under type kLength gives kConvertWrongUnitType, and text that is
            // not a number gives kConversionFailed.
            Assert.Equal(ResultStatus.kConvertWrongUnitType, parse("3", "m", "m^2", Units.kLength, ref value));
            Assert.Equal(ResultStatus.kConversionFailed, parse("three", "m", "cm", Units.kLength, ref value));
        }

        [Fact]
        public void MetricAreaAndVolumeStepByTheSquareAndCube()
        {
            double value = 0;
            Assert.Equal(ResultStatus.kOk, parse("1", "m^2", "cm^2", Units.kArea, ref value));
            // m to cm is a factor of 100, and squared that is 10000. dm to cm is 10, and cubed
            // that is 1000.
            Assert.Equal(10000.0, value, 6);
            Assert.Equal(ResultStatus.kOk, parse("1", "dm^3", "cm^3", Units.kVolume, ref value));
            Assert.Equal(1000.0, value, 6);
        }
    }
}
