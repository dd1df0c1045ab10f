/*
 * Column type that uses RrxUiCheckBoxButtonCell as its cell template and refuses other templates.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Jalranix.RrxUi
{
    public class RrxUiCheckBoxButtonColumn : DataGridViewColumn
    {
        /// <summary>
        /// Each new column starts with a fresh RrxUiCheckBoxButtonCell as the template the grid
        /// copies for its rows.
        /// </summary>
        public RrxUiCheckBoxButtonColumn() : base(new RrxUiCheckBoxButtonCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Null is let through, but any other value must pass the type check against
                // RrxUiCheckBoxButtonCell, or an InvalidCastException is thrown before the
                // template is replaced.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(RrxUiCheckBoxButtonCell)))
                {
                    throw new InvalidCastException("Must be a RrxUiCheckBoxButtonCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
