/*
 * Keeps a catalogue of length, area and volume units, each registered under its lowercased name
 * and its lowercased symbol in two separate tables that point to the same unit record. Every
 * factor expresses one unit in the feet-based unit of its category, so feet, square feet and cubic
 * feet carry 1.0. Lookups try the symbol table first and fall back to the name table.
 * parseStringToUnit chains a compatibility check, a parse into the standard unit and a conversion
 * out of it.
 */
using System;
using System.Security;
using System.Security.Permissions;

using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using ResultStatus = Jalranix.RrxEnums.ResultStatus;
namespace Jalranix.RrxUtils
{
    public partial class RrxUnitConverter
    {
        /// <summary>
        /// Keyed by trimmed, lowercased unit name; when two registrations share a name, the later
        /// one replaces the earlier.
        /// </summary>
        protected RrxUnitTable mUnits;
        protected RrxUnitTable mSymbols;

        #region Constructor, Destructor
        public RrxUnitConverter()
        {
            // The tolerance object lives only while the units below are registered and is disposed
            // when the block ends.
            using (RrxTolerance tol = new RrxTolerance(1e-12))
            {
                mUnits = new RrxUnitTable();
                mSymbols = new RrxUnitTable();

                mUnits.Clear();
                mSymbols.Clear();

                // Unitatile de masura pentru lungime
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Feet", "ft", 1.0);
                // This is the second registration under the same name, so the name table now maps
                // feet to this record, whose Symbol is the apostrophe, while ft still finds the
                // first record.
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Feet", "'", 1.0);

                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Inch", "in", 0.08333333333333);
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Inch", "\"", 0.08333333333333);

                
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Kilometer", "km", 3280.8399);

                // The factor is feet per unit: 1 m is 3.2808399 ft, and the smaller metric units
                // divide it by ten at each step.
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Meter", "m", 3.2808399);
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Decimeter", "dm", 0.32808399);
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Centimeter", "cm", 0.032808399);
                addNewUnit(Jalranix.RrxEnums.Units.kLength, "Milimeter", "mm", 0.0032808399);


                // Unitatile de masura pentru arie
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Feet", "ft^2", 1.0);
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Feet", "'^2", 1.0);

                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Inch", "in^2", 0.00694444444444);
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Inch", "\"^2", 0.00694444444444);


                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Kilometer", "km^2", 10763910.4);

                // Area factors are the squared length factors: 3.2808399 squared gives 10.7639104
                // square feet per square meter.
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Meter", "m^2", 10.7639104);
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Decimeter", "dm^2", 0.107639104);
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Centimeter", "cm^2", 0.00107639104);
                addNewUnit(Jalranix.RrxEnums.Units.kArea, "Square Milimeter", "mm^2", 0.0000107639104);

                // Unitatile de masura pentru volum
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Feet", "ft^3", 1.0);
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Feet", "'^3", 1.0);

                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Inch", "in^3", 0.00057870370444);
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Inch", "\"^3", 0.00057870370444);


                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Kilometer", "km^3", 35314666882.52347);

                // Volume factors are the cubed length factors: 3.2808399 cubed gives about
                // 35.3146668 cubic feet per cubic meter.
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Meter", "m^3", 35.3146668);
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Decimeter", "dm^3", 0.0353146668);
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Centimeter", "cm^3", 0.0000353146668);
                addNewUnit(Jalranix.RrxEnums.Units.kVolume, "Cubic Milimeter", "mm^3", 0.0000000353146668);


            }
        }
        #endregion

        #region Override methods
        public RrxUnitData getUnitByName(string name)
        {
            // Trim throws on a null name; a lookup of " Meter " finds the key meter.
            name = name.Trim().ToLower();
            RrxUnitData lpUnit = mUnits[name];

            GC.KeepAlive(this);
            return lpUnit;
        }

        public RrxUnitData getUnitBySymbol(string symbol)
        {
            symbol = symbol.Trim().ToLower();
            RrxUnitData lpUnit = mSymbols[symbol];

            GC.KeepAlive(this);
            return lpUnit;
        }
        /// <summary>
        /// Symbol wins over name, so a string that is both resolves to the symbol's unit; null
        /// comes back when neither table matches.
        /// </summary>
        public RrxUnitData getUnit(string str)
        {
            RrxUnitData unit = getUnitBySymbol(str);
            if (null == unit)
            {
                unit = getUnitByName(str);
            }

            return unit;
        }

        public void addNewUnit(
            Units type,
            string name,
            string symbol,
            double multiply)
        {
            RrxUnitData lpUnit = new RrxUnitData(type, name, symbol, multiply);

            // Keys are normalised the same way the lookups normalise them, so case and surrounding
            // spaces never stop a match.
            name = name.Trim().ToLower();
            mUnits[name] = lpUnit;

            symbol = symbol.Trim().ToLower();
            mSymbols[symbol] = lpUnit;

            GC.KeepAlive(this);
    
        }

        public unsafe ResultStatus parseStringToUnit(string str, double* val,
                                           string unit,
                                           string toUnit,
                                           Units unitType)
        {
            using (RrxTolerance tol = new RrxTolerance(1e-12))
            {
                // Any failure of the compatibility check, an unknown unit included, is reported as
                // kConvertWrongUnitType.
                if (ResultStatus.kOk != compatibleUnits(unit, toUnit))
                    return ResultStatus.kConvertWrongUnitType;

                if (ResultStatus.kOk != parseStringToStandard(str, val, unit, unitType))
                    return ResultStatus.kConversionFailed;

                // The parsed value is read from *val and the result is written back through the
                // same pointer, so val must stay writable for the whole call.
                return convertFromStandard(*val, toUnit, val);
            }
        }

        public ResultStatus compatibleUnits(string unit1, string unit2)
        {
            RrxUnitData lpUnit1 = getUnitBySymbol(unit1);
            if (null == lpUnit1)
            {
                lpUnit1 = getUnitByName(unit1);
            }

            RrxUnitData lpUnit2 = getUnitBySymbol(unit2);
            if (null == lpUnit2)
            {
                lpUnit2 = getUnitByName(unit2);
            }

            // Both units must resolve before their types are compared; if either is unknown the
            // result is kInvalidInput.
            if (null != lpUnit1 && null != lpUnit2)
            {
                Units iType2 = lpUnit2.Type;
                if (lpUnit1.Type != iType2)
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kConvertWrongUnitType;
                }

                return ResultStatus.kOk;
            }

            return ResultStatus.kInvalidInput;
        }

        #endregion
    }
}
