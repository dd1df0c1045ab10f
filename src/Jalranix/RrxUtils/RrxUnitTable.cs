/*
 * Stores unit records in a DictionaryBase under lowercased string keys, so the converter's lookups
 * ignore case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalranix.RrxData.RrxProperties;
namespace Jalranix.RrxUtils
{
    public class RrxUnitTable : DictionaryBase
    {
        #region Constructul
        public RrxUnitTable()
        {
            Clear();
        }
        #endregion


        #region Override methods
        /// <summary>
        /// Returneaza un item după cheie.
        /// </summary>
        public RrxUnitData this[string item]
        {
            get
            {
                // A missing key yields null instead of an exception, which the converter's
                // symbol-then-name fallback relies on.
                item = item.ToLower();
                if (Dictionary.Contains(item))
                {
                    RrxUnitData lpUnit = Dictionary[item] as RrxUnitData;
                    GC.KeepAlive(this);
                    return lpUnit;
                }


                return null;
            }
            set
            {
                item = item.ToLower();
                // Assigning to an existing key replaces its record.
                Dictionary[item] = value;
            }
        }
        #endregion
    }
}
