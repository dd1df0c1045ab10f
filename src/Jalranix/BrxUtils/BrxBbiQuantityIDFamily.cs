/*
 * Defines a BrxFamily with a fixed family name, an empty second argument and the annotation symbol
 * type.
 */
using System;
using Autodesk.Revit.DB;

namespace Jalranix.BrxUtils
{
    public class BrxBbiQuantityIDFamily : BrxFamily
    {
        public BrxBbiQuantityIDFamily() : base("BbiFileFamily_QuantityIdTag", "", Type.kAnnotationSymbolType)
        {
        }
    }
}
