/*
 * A column that builds its cells from a BrxUiTextBoxButtonCell template and checks any template
 * that is assigned to it.
 */
#nullable disable

using System;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
    public class BrxUiTextBoxButtonColumn : DataGridViewColumn
    {
        public BrxUiTextBoxButtonColumn() : base(new BrxUiTextBoxButtonCell())
        {
        }

        public override DataGridViewCell CellTemplate {
            get { return base.CellTemplate; }
            // Null passes through; otherwise the check throws InvalidCastException before the base
            // template is changed.
            set { if ((null != value) &&
                      (!value.GetType().IsAssignableFrom(typeof(BrxUiTextBoxButtonCell))))
                      throw new InvalidCastException("Must be a BrxUiTextBoxButtonCell");
                  base.CellTemplate = value; }
        }
    }
}
