/*
 * A top-left header cell for a DataGridView that works as a button. It draws an optional image
 * centred in the cell and, while enabled, passes clicks to one handler set through
 * setOnClickHandler. Enabled and CellImage are plain fields read at click and paint time, so a
 * change shows on the next click or repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxUi
{
public class RrxUiGridViewTopLeftButtonHeader : DataGridViewTopLeftHeaderCell
{
	protected bool mEnabled;
	protected Image mCellImage;
	protected Action<object, EventArgs> m_click;

	public RrxUiGridViewTopLeftButtonHeader()
	{
		bool isOk = false;
		try
		{
			mCellImage = null;
			m_click = null;
			mEnabled = true;
			isOk = true;
		}
		finally
		{
			// isOk stays false only if an assignment above throws, and then the cell is disposed
			// before the exception leaves the constructor.
			if (!isOk)
				Dispose(true);
		}
	}

	public void setOnClickHandler(Action<object, EventArgs> click)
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
		base.OnClick(e);

		// A disabled cell still gets the base click handling; only the custom handler is skipped,
		// and a null handler is ignored.
		if (mEnabled)
		{
			Action<object, EventArgs> click = m_click;
			if (click != null)
			{
				click(this, e);
			}
		}
	}

	protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value,
		object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
	{
		base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

		Image tmpCellImage = mCellImage;
		if (tmpCellImage != null)
		{
			int nImageWidth = tmpCellImage.Width;
			// Example: a 40x20 cell with a 16x16 image gives offsets (40-16)/2 = 12 and (20-16)/2
			// = 2. An image larger than the cell gets a negative offset and spills past the edges.
			int nOffsetX = (cellBounds.Width - nImageWidth) / 2;
			int x = cellBounds.X + nOffsetX;
			int nImageHeight = mCellImage.Height;
			int nOffsetY = (cellBounds.Height - nImageHeight) / 2;
			int y = cellBounds.Y + nOffsetY;
			Image heightImage = mCellImage;
			Image widthImage = mCellImage;
			Image drawnImage = mCellImage;
			// The cast needs CellImage to be a Bitmap; any other Image subclass throws here.
			graphics.DrawImage((Bitmap)drawnImage, x, y, widthImage.Width, heightImage.Height);
		}

		GC.KeepAlive(this);
	}
}
}
