/*
 * Provides a grid's top-left header cell that paints an optional image centered over the standard
 * header drawing and, while enabled, passes clicks to a handler given through setOnClickHandler.
 * With no handler, or while disabled, a click only runs the base cell behavior.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalranix.BrxUi
{
	public class BrxUiGridViewTopLeftButtonHeader : DataGridViewTopLeftHeaderCell
	{
		protected bool mEnabled;
		protected Image mCellImage;
		// Custom function to call from the OnClick override on the button header
		protected Action<Object, EventArgs> m_click;

		public BrxUiGridViewTopLeftButtonHeader()
		{
			bool constructed = false;
			try
			{
				mCellImage = null;
				m_click = null;
				mEnabled = true; // So that image shows for the otherwise blank cell
				
				// if we're here, then we're allocated without exception
				constructed = true;
			}
			finally
			{
				if( !constructed)
				{
					base.Dispose(true);
				}
			}
		}

		public void setOnClickHandler(Action<Object, EventArgs> click)
		{
			m_click = click;
		}

		public Image CellImage
		{
			get
			{
				return mCellImage;
			}
			set
			{
				mCellImage = value;
			}
		}

		public bool Enabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return mEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				mEnabled = value;			
			}
		}

		protected override void OnClick(DataGridViewCellEventArgs e)
		{
			base.OnClick (e);
			if(mEnabled)
			{
				// Copying the delegate to a local means the null check and the call use the same
				// handler even if setOnClickHandler replaces it in between.
				Action<Object, EventArgs> act = m_click;
				if(act != null)
					act(this, e);
			}
		}

		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, System.Windows.Forms.DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, System.Windows.Forms.DataGridViewCellStyle cellStyle, System.Windows.Forms.DataGridViewAdvancedBorderStyle advancedBorderStyle, System.Windows.Forms.DataGridViewPaintParts paintParts)
		{
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			
			Image img = mCellImage;
			if(img != null)
			{
				// Integer division centers the image, e.g. a 41-pixel cell and a 16-pixel image
				// give (41-16)/2 = 12, so drawing starts at cellBounds.X + 12; an image wider than
				// the cell gets a negative offset.
				int halfWidth = ((cellBounds.Width - img.Width) / 2);
				int cellXPos = cellBounds.X + halfWidth;

				int halfHeight = ((cellBounds.Height - mCellImage.Height) / 2);
				int cellYPos = cellBounds.Y + halfHeight;

				
				// The image is drawn at its own width and height, not scaled to the cell.
				graphics.DrawImage(mCellImage, cellXPos, cellYPos, mCellImage.Width, mCellImage.Height);
			}
		   GC.KeepAlive(this);
			
		}
	}
}
