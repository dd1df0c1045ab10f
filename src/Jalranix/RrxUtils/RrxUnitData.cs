using System;
using Jalranix.RrxEnums;
namespace Jalranix.RrxUtils
{
    /// <summary>
    /// One unit of measure; Multiply converts one of this unit into the base unit of its type,
    /// feet, square feet or cubic feet.
    /// </summary>
    public class RrxUnitData
    {
        private Units mType;
        private string mName;
        private string mSymbol;
        /// <summary>
        /// For example Meter is 3.2808399, so 2 m are 6.5616798 ft.
        /// </summary>
        private double mMultiply;

        #region Constructul
        public RrxUnitData(Jalranix.RrxEnums.Units type, string name, string symbol, double multiply)
        {
            mType = type;
            mName = name;
            mSymbol = symbol;
            mMultiply = multiply;
        }

        #endregion Constructul
        public RrxUnitData()
        {
        }

        #region Proprietati

        /// <summary>
        /// Returneaza/Seteaza tipul (categoria) unitatii
        /// </summary>
        public Units Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Returneaza/Seteaza numele unitatii de masura
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Returneaza/Seteaza simbolul unitatii de masura
        /// </summary>
        public string Symbol
        {
            get { return mSymbol; }
            set { mSymbol = value; }
        }

        /// <summary>
        /// Returneaza/Seteaza factorul de conversie a unitatii de masura
        /// </summary>
        public double Multiply
        {
            get { return mMultiply; }
            set { mMultiply = value; }
        }

        #endregion Proprietati
    }
}
