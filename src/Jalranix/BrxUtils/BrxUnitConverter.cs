/*
 * Converts numbers between units of length, area and volume through one standard unit per type:
 * feet, square feet or cubic feet, each with Multiply 1.0. Each BrxUnitData holds the factor from
 * its unit to that standard. The converter keeps two case-insensitive tables, one by name and one
 * by symbol, which share the same instances. A conversion multiplies by the source factor, then
 * divides by the target factor, and units of different types are refused.
 */
using System;
using System.Collections;

namespace Jalranix
{
    namespace BrxUtils
    {	
	using BrxEnums;
	/// <summary>
	/// Record of one unit: its type, name, symbol and the factor that turns a value in this unit
	/// into the standard unit of its type.
	/// </summary>
	public class BrxUnitData
	{
	    private Units		mType;
	    private string		mName;
	    private string		mSymbol;
	    private double		mMultiply;

	    public Units Type
	    {
		get { return mType; }
		set{ mType = value; }
	    }

	    public string Name
	    {
		get { return mName; }
		set{ mName = value; }
	    }

	    public string Symbol
	    {
		get { return mSymbol; }
		set{ mSymbol = value; }
	    }

	    public double Multiply
	    {
		get { return mMultiply; }
		set{ mMultiply = value; }
	    }

	    public BrxUnitData(Units type, String name, String symbol, double multiply)
	    {
		this.mType = type; 
		this.mName = name; 
		this.mSymbol = symbol;
		this.mMultiply = multiply;
	    }
	    public BrxUnitData()
	    {
		
	    }
	}
	/// <summary>
	/// Keys are lowercased on both read and write, so lookups ignore case. Reading a missing key
	/// gives null, writing an existing key replaces it, and a null key throws
	/// NullReferenceException.
	/// </summary>
	public class BrxUnitTable : DictionaryBase
	{
		public BrxUnitData this[string item]
		{
			get
			{ 
				item = item.ToLower();
				if (Dictionary.Contains(item) == true)
				{
					BrxUnitData pBrxUnitData = (BrxUnitData)Dictionary[item];
					GC.KeepAlive(this);
					return pBrxUnitData;
				}
				else
					return null;
			}
			set
			{
				item = item.ToLower();
				Dictionary[item] = value; 
			}
		}
		public BrxUnitTable()
		{
			this.Clear();//assure the empty dictionary
		}

	}

	public partial class BrxUnitConverter
	{
	    /// <summary>
	    /// Lookup tables keyed by trimmed, lowercased name and symbol; both are filled only through
	    /// addNewUnit.
	    /// </summary>
	    protected BrxUnitTable	mUnits;
		protected BrxUnitTable  mSymbols;

	    /// <summary>
	    /// A name shared by two symbols, such as Feet with ft and ', is added twice, so the name
	    /// table keeps the last entry while the symbol table keeps both.
	    /// </summary>
	    public BrxUnitConverter()
	    {
			using (BrxTolerance brxCDTol = new BrxTolerance(1.0e-12))
			{
				// create instances of tables
				mUnits	   = new BrxUnitTable();
				mSymbols   = new BrxUnitTable();

				mUnits.Clear();
				mSymbols.Clear();

				// Add length conversions
				addNewUnit(Units.kLength, "Feet", "ft", 1.0);
				addNewUnit(Units.kLength, "Feet", "'", 1.0);
				addNewUnit(Units.kLength, "Inch", "in", 0.08333333333333);
				addNewUnit(Units.kLength, "Inch", "\"", 0.08333333333333);
				addNewUnit(Units.kLength, "Kilometer", "km", 3280.8399);
				addNewUnit(Units.kLength, "Meter", "m", 3.2808399);
				addNewUnit(Units.kLength, "Decimeter", "dm", 0.32808399);
				addNewUnit(Units.kLength, "Centimeter", "cm", 0.032808399);
				addNewUnit(Units.kLength, "Milimeter", "mm", 0.0032808399);

				// Add area conversions
				addNewUnit(Units.kArea, "Square Feet", "ft^2", 1.0);
				addNewUnit(Units.kArea, "Square Feet", "'^2", 1.0);
				addNewUnit(Units.kArea, "Square Inch", "in^2", 0.00694444444444);
				addNewUnit(Units.kArea, "Square Inch", "\"^2", 0.00694444444444);
				addNewUnit(Units.kArea, "Square Kilometer", "km^2", 1.076391040e7);
				addNewUnit(Units.kArea, "Square Meter", "m^2", 10.7639104);
				addNewUnit(Units.kArea, "Square Decimeter", "dm^2", 0.107639104);
				addNewUnit(Units.kArea, "Square Centimeter", "cm^2", 0.00107639104);
				addNewUnit(Units.kArea, "Square Milimeter", "mm^2", 1.07639104e-5);
				addNewUnit(Units.kArea, "Acres", "acres", 43560.0);
				addNewUnit(Units.kArea, "Hectares", "hectare", 107639.104);

				// Add volume conversions
				addNewUnit(Units.kVolume, "Cubic Feet", "ft^3", 1.0);
				addNewUnit(Units.kVolume, "Cubic Feet", "'^3", 1.0);
				addNewUnit(Units.kVolume, "Cubic Inch", "in^3", 0.00057870370444);
				addNewUnit(Units.kVolume, "Cubic Inch", "\"^3", 0.00057870370444);
				addNewUnit(Units.kVolume, "Cubic Kilometer", "km^3", 3.531466688252347e10);
				addNewUnit(Units.kVolume, "Cubic Meter", "m^3", 35.3146668);
				addNewUnit(Units.kVolume, "Cubic Decimeter", "dm^3", 0.0353146668);
				addNewUnit(Units.kVolume, "Cubic Centimeter", "cm^3", 3.53146668e-5);
				addNewUnit(Units.kVolume, "Cubic Milimeter", "mm^3", 3.53146668e-8);
				// Symbols are lowercased too, so "L" is stored and found as "l".
				addNewUnit(Units.kVolume, "Liter", "L", 0.0353146668);
				addNewUnit(Units.kVolume, "US Gallons", "gal", 0.133680556);
			}
	    }

	    // Liefert die Unit zum gegebenen Namen, nicht case-sensitiv
	    public BrxUnitData getUnitByName(String name)
	    {
		name = name.Trim().ToLower();
		BrxUnitData unitData = mUnits[name];
		GC.KeepAlive(this);
		return unitData;
	    }
	    // Liefert die Unit zum gegebenen Symbol, nicht case-sensitiv
	    public BrxUnitData getUnitBySymbol(String symbol)
	    {
		// Trim is called on the argument, so a null symbol here, or a null name in getUnitByName,
		// throws NullReferenceException rather than returning null.
		symbol = symbol.Trim().ToLower();
		BrxUnitData unitData = mSymbols[symbol];
		GC.KeepAlive(this);
		return unitData;
	    }
	    // Liefert die Unit anhand der Eingabe, die als Name oder Symbol sein muss
	    public BrxUnitData getUnit(String str)
	    {
		//try with the symbol
		BrxUnitData unitData = getUnitBySymbol(str);
		// Symbols are tried first, so text that is both a symbol and a name resolves to the
		// symbol's entry.
		if (null == unitData)
		    //try with the name
		    unitData = getUnitByName(str);

		return unitData;
	    }
	    // Fuegt eine neue Einheit an
	    public void addNewUnit(Units type, string name, String symbol, double multiply)
	    {
		    // Both tables store the same instance; a name or symbol that is already present is
		    // replaced, not duplicated.
		    BrxUnitData addUnit = new BrxUnitData(type, name, symbol, multiply);
		    name = name.Trim().ToLower();
		    mUnits[name] = addUnit;

		    symbol = symbol.Trim().ToLower();
		    mSymbols[symbol] = addUnit;
	    }

	    // Konvertiert den gegebenen Eingabestring in die jeweilige Zieleinheit
	    public unsafe ResultStatus parseStringToUnit(string str, double* val, string unit, string toUnit, Units unitType)
	    {
			// Example: "2" from m to cm gives 2 * 3.2808399 = 6.5616798 feet, then 6.5616798 /
			// 0.032808399 = 200. The result overwrites the location that val points to.
			using (BrxTolerance brxCDTol = new BrxTolerance(1.0e-12))
			{
				// check if the units are compatible
				if (ResultStatus.kOk != compatibleUnits(unit, toUnit))
					return ResultStatus.kConvertWrongUnitType;

				// convert the string to units
				if (ResultStatus.kOk != parseStringToStandard(str, val, unit, unitType))
					return ResultStatus.kConversionFailed;

				// convert these units to the result unit
				return convertFromStandard(*val, toUnit, val);
			}
	    }

	    // Reads the number in str, given in unit, as a value in the standard unit of its type
	    // (feet, square feet, cubic feet).
	    public unsafe ResultStatus parseStringToStandard(string str, double* val, string unit, Units unitType)
	    {
		if (null == str || null == unit)
		    return ResultStatus.kNullReference;
		BrxUnitData unitData = getUnit(unit);
		if (null == unitData)
		    return ResultStatus.kInvalidInput;
		if (unitData.Type != unitType)
		    return ResultStatus.kConvertWrongUnitType;
		double number;
		// double.TryParse uses the current culture, so the decimal separator depends on it; text
		// with a unit inside, such as "2 m", fails as kNotNumeric.
		if (!double.TryParse(str.Trim(), out number))
		    return ResultStatus.kNotNumeric;
		*val = number * unitData.Multiply;
		return ResultStatus.kOk;
	    }

	    // Converts a value in the standard unit to toUnit.
	    public unsafe ResultStatus convertFromStandard(double val, string toUnit, double* result)
	    {
		if (null == toUnit)
		    return ResultStatus.kNullReference;
		// The type of toUnit is not checked here; parseStringToUnit relies on compatibleUnits for
		// that.
		BrxUnitData unitData = getUnit(toUnit);
		if (null == unitData)
		    return ResultStatus.kInvalidInput;
		*result = val / unitData.Multiply;
		return ResultStatus.kOk;
	    }

	    // Überprüft auf Kompatibilität von Einheiten/Symbolen
	    public ResultStatus compatibleUnits(String unit1, String unit2)
	    {
		//look for unit1
		BrxUnitData unitData1 = getUnitBySymbol(unit1);
		// Both units must be found, by symbol or else by name. An unknown unit gives
		// kInvalidInput, and a known pair of different types gives kConvertWrongUnitType.
		if (null == unitData1)
		    unitData1 = getUnitByName(unit1);

		//look for unit2
		BrxUnitData unitData2 = getUnitBySymbol(unit2);
		if (null == unitData2)
		    unitData2 = getUnitByName(unit2);

		//compare
		if (null != unitData1 && null != unitData2)
		{
		    Units unitType1 = unitData1.Type;
			Units unitType2 = unitData2.Type;
			if (unitType1 == unitType2)
				return ResultStatus.kOk;
			else
				return ResultStatus.kConvertWrongUnitType;
		}
		else
		    return ResultStatus.kInvalidInput;
	    }
	};
    }
}
