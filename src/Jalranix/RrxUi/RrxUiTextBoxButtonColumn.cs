/*
 * A DataGridView column whose cells use RrxUiTextBoxButtonCell as the template, and whose
 * CellTemplate setter rejects other cell types with InvalidCastException.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;

namespace Jalranix.RrxUi
{
    public class RrxUiTextBoxButtonColumn : DataGridViewColumn
    {
        /// <summary>
        /// A new RrxUiTextBoxButtonCell is passed to the base constructor as the initial cell
        /// template.
        /// </summary>
        public RrxUiTextBoxButtonColumn() : base(new RrxUiTextBoxButtonCell())
        {
            
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }

            // Null passes the check. Otherwise the runtime type must be one that a
            // RrxUiTextBoxButtonCell can be assigned to, such as that type itself.
            set
            {
                // Ensure that the cell used for the template is a RrxUiTextBoxButtonCell.
                if (null != value &&
                    !value.GetType().IsAssignableFrom(typeof(RrxUiTextBoxButtonCell)))
                {
                    throw new InvalidCastException("Must be a RrxUiTextBoxButtonCell");
                }
                
                base.CellTemplate = value;
                
            }


        }

    }
}
