using System;
using System.Windows.Forms;

namespace Jalranix
{
    namespace BrxData
    {
        using BrxEnums;
        using BrxUtils;
        namespace BrxProperties
        {
            /// <summary>
            /// A text property edited through a button with a caption and width in pixels; the
            /// defaults are "..." and 26.
            /// </summary>
            public class BrxPropertyStringButton : BrxPropertyString
            {
                // Repräsentiert den beim Button dargestellten Text
                protected string msButtonText;
                // Repräsentiert die Breite des Buttons
                protected int mnButtonWidth;

                // Konstruktor
                public BrxPropertyStringButton()
                {                    
                    bool constructed = false;
                    try
                    {
                        msButtonText = "...";
                        mnButtonWidth = 26;
                        constructed = true;
                    }
                    finally
                    {
                        // constructed stays false only if an exception escaped the assignments, in which
                        // case the partly built object is disposed before the exception
                        // propagates.
                        if (!constructed)
                        {
                            base.Dispose(true);
                        }
                    }
                }
                // Methoden
                // Überprüft den Wert des MRxProperty gegen ein anderes mit den entsprechenden Gültigkeitsregeln
                public override ResultStatus validate(object value, BrxPropertiesContext context)
                {
                    // The result of CompareTo is discarded here.
                    CompareTo(value, 1);
                    BrxPropertyValue propertyValue = base.Value;
                    if (propertyValue == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    // The modified flag is read before base validation, because validation can
                    // change it; only the state before this edit decides whether the control is
                    // refreshed.
                    bool wasModified = propertyValue[PropertyStatus.kModified];
                    ResultStatus resultStatus = base.validate(value, context);
                    // For a value that started as multiple and was not edited before, a valid
                    // value resets the control to the current value and that status is returned.
                    if (resultStatus == ResultStatus.kOk && !wasModified && BrxPropertyValue.isValueMultiple(propertyValue.ValueInitial))
                    {
                        resultStatus = setValueToControl(propertyValue.ValueCurrent, context);
                    }
                    GC.KeepAlive(this);
                    return resultStatus;
                }
                // Verbindet das Property mit dem gegebenen Control
                public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
                {
                    ResultStatus res = ResultStatus.kOk;
                    res = base.connectToControl(control, context);
                    BrxPropertyValue value = Value;
                    if (value == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (res != ResultStatus.kOk)
                    {
                        return res;
                    }
                    ResultStatus resultStatus = setValueToControl(value.ValueCurrent, context);
                    GC.KeepAlive(this);
                    return resultStatus;
                }
                // Setzt den Wert des Controls auf einen bestimmten Wert
                public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
                {
                    return base.setValueToControl(value, context);
                }
                /// <summary>
                /// Accepts every edit start without touching the cell or the editing control.
                /// </summary>
                public override ResultStatus eventBeginEdit(DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e)
                {
					return ResultStatus.kOk;
                }
                // Erstellt eine Instanz der Propertie
                public static BrxPropertyStringButton createProperty(string name, BrxPropertyArray properties, int index, string buttonText, bool multiEdit)
                {
                    if (name == null)
                    {
                        return null;
                    }
                    if (properties == null)
                    {
                        return null;
                    }
                    if (buttonText == null)
                    {
                        return null;
                    }
                    BrxPropertyStringButton brxPropertyStringButton = (properties.get(name) as BrxPropertyStringButton);
                    if (brxPropertyStringButton == null)
                    {
                        brxPropertyStringButton = new BrxPropertyStringButton();
                        if (brxPropertyStringButton == null)
                        {
                            return null;
                        }
                        brxPropertyStringButton.msName = name;
                        brxPropertyStringButton.mnIndex = index;
                        brxPropertyStringButton.msControlName = name;
                        brxPropertyStringButton.msButtonText = buttonText;
                        brxPropertyStringButton.mbMultiEdit = multiEdit;
                        properties.add(brxPropertyStringButton);
                    }
                    return brxPropertyStringButton;
                }
                // Liefert den aktuellen Wert des Properties
                public static ResultStatus getPropertyValue(ref string value, string name, BrxPropertyArray properties)
                {
                    if (name == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    if (properties == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    BrxPropertyStringButton brxPropertyStringButton = (properties.get(name) as BrxPropertyStringButton);
                    if (brxPropertyStringButton == null)
                    {
                        return ResultStatus.kNullReference;
                    }
                    // Reports a value only when it was modified; a modified value that is not a
                    // string gives kInvalidData with value set to null.
                    if (brxPropertyStringButton.Value != null && brxPropertyStringButton.Value[PropertyStatus.kModified])
                    {
						string text = brxPropertyStringButton.Value.ValueCurrent as string;
                        value = text;
						return ((text != null) ? ResultStatus.kOk : ResultStatus.kInvalidData);
                    }
                    // value is left untouched when the property was not modified.
                    return ResultStatus.kNotModified;
                }
                // Eigenschaften
                // Liefert den Text, den der Button enthaelt
                public string ButtonText
                {
                    get
                    {
                        return msButtonText;
                    }
                    set
                    {
                        msButtonText = value;
                    }
                }
                // Liefert die Breite des Buttons
                public int ButtonWidth
                {
                    get
                    {
                        return mnButtonWidth;
                    }
                    set
                    {
                        mnButtonWidth = value;
                    }
                }
            }
        }
    }
}
