/*
 * Defines a string property whose grid cell also carries a button, adding only the button's
 * caption and width to the string property it extends. validate and connectToControl wrap the
 * inherited string behaviour and keep the control in step with the current value. createProperty
 * finds or registers the property by name in the shared RrxPropertyArray, and getPropertyValue
 * reads back its current string only after an edit has marked it modified.
 */
using System;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Jalranix.RrxData
{
    namespace RrxProperties
    {
        /// <summary>
        /// The button state lives only in these two fields; all value storage and validation come
        /// from RrxPropertyString.
        /// </summary>
        public class RrxPropertyStringButton : RrxPropertyString
        {
            /// <summary>
            /// Set to "..." by the constructor and replaced only by createProperty on a new
            /// instance or by the ButtonText setter.
            /// </summary>
            protected string msButtonText;
            protected int mnButtonWidth;
            public RrxPropertyStringButton()
            {
                // If the defaults fail to initialize, the base is disposed so the instance does
                // not keep anything it already holds.
                bool bConstructed = false ;
                try
                {
                    msButtonText = "...";
                    // Default width of the button in pixels, paired with the "..." text.
                    mnButtonWidth = 23 ;
                    bConstructed = true;
                }
                finally
                {
                    if ( bConstructed == false )
                      base.Dispose(true);
                }
            }

            public override ResultStatus validate(object value) 
            {
                // The result of this call is ignored.
                CompareTo(value, 1);
              RrxPropertyValue p = Value ;
              if ( p == null )
                  return ResultStatus.kNullReference ;

              // Read before base.validate runs, so the multiple-values check below sees the
              // modified flag as it was before this edit.
              bool wasModified = p[PropertyStatus.kModified] ;
              ResultStatus status = base.validate(value);
              // As in RrxPropertyList, the first real change of a value that started as "multiple
              // values" sends the current value back to the control.
              if ( status == ResultStatus.kOk && wasModified == false && RrxPropertyValue.isValueMultiple( p.ValueInitial))
              {
                  status = setValueToControl( p.ValueCurrent ) ;
              }
              GC.KeepAlive(this);
              return status ;
            }
            public override ResultStatus connectToControl( Control control ) 
            {
                ResultStatus status = base.connectToControl( control ) ;
                RrxPropertyValue value = Value ;
                if (value == null)
                    return ResultStatus.kNullReference;

                // A missing Value is checked before the base status, so it returns kNullReference
                // even when the base connect also failed.
                if ( status != ResultStatus.kOk )
                    return status ;
                // Once connected, the current value is pushed to the control at once, so a newly
                // attached control shows the stored string rather than an empty field.
                status = setValueToControl(value.ValueCurrent) ;
                GC.KeepAlive(this);
                return status ;
            }
            /// <summary>
            /// Passes straight to the string base with no extra handling, so the button fields play
            /// no part in what the control shows.
            /// </summary>
            public override ResultStatus setValueToControl( object value ) // :RrxProperty
            {
                return base.setValueToControl(value);
            }
            /// <summary>
            /// Does nothing and always succeeds, so the grid's editor keeps its default setup.
            /// </summary>
            public override ResultStatus eventBeginEdit( DataGridViewCell cell, DataGridViewEditingControlShowingEventArgs e )
            {
                return ResultStatus.kOk ;
            }

            public static RrxPropertyStringButton createProperty( string name,
                                                                  RrxPropertyArray properties,
                                                                  int index,
                                                                  string buttonText,
                                                                  [MarshalAs (UnmanagedType.U1)]bool multiEdit )
            {
                if ( name == null )
                    return null ;
                if ( properties == null )
                    return null ;
                if ( buttonText == null )
                    return null ;
                // buttonText is applied only when a new instance is created; for an existing name
                // the old text is kept.
                RrxPropertyStringButton prop = properties.get(name) as RrxPropertyStringButton ;
                if ( prop == null )
                {
                    prop = new RrxPropertyStringButton() ;
                    if ( prop == null )
                        return null ;
                    prop.msName = name ;
                    prop.mnIndex = index ;
                    prop.msControlName = name ;
                    prop.msButtonText = buttonText ;
                    prop.mbMultiEdit = multiEdit ;
                    properties.add(prop);
                }

                return prop ;
            }
            // must be called after the properties are initialized (call validate)
            public static new ResultStatus getPropertyValue( ref string value, string name, RrxPropertyArray properties )
            {
                if (name == null)
                    return ResultStatus.kNullReference;
                if (properties == null)
                    return ResultStatus.kNullReference;

                RrxPropertyStringButton prop = properties.get(name) as RrxPropertyStringButton ;
                if ( prop == null )
                    return ResultStatus.kNullReference ;

                // An unmodified property returns kNotModified and leaves value as the caller
                // passed it, so callers can tell "no edit" apart from a real result.
                if ( prop.Value != null && prop.Value[PropertyStatus.kModified])
                {
                    // A current value that is not a string becomes null here, so value is
                    // overwritten with null and kNullReference is returned.
                    string str = prop.Value.ValueCurrent as string ;
                    value = str ;
                    return str == null ? ResultStatus.kNullReference : ResultStatus.kOk;
                }
                return ResultStatus.kNotModified ;
            }

            #region index declaration
            /// <summary>
            /// The setter does no null check, unlike createProperty, which rejects a null
            /// buttonText.
            /// </summary>
            public string ButtonText
            {
                get { return msButtonText; }
                set { msButtonText = value; }
            }
            /// <summary>
            /// No range check is made here, so any int, including zero or a negative number, is
            /// stored as given.
            /// </summary>
            public int ButtonWidth
            {
                get { return mnButtonWidth; }
                set { mnButtonWidth = value; }
            }
            #endregion
            /// <summary>
            /// Adds no cleanup of its own, because the two button fields hold only a string and an
            /// int; both branches simply pass the disposing flag on to the base.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose(true) ;
                    }
                }
                else
                    base.Dispose( false );
            }
        }
    }
}
