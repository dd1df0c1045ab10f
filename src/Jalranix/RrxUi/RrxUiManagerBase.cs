using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Jalranix.RrxUi;
using RrxEnums = Jalranix.RrxEnums;
using RrxUtils = Jalranix.RrxUtils;

using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
#if IS_MANAGED
using Microsoft.Win32.SafeHandles;
using System.Runtime.CompilerServices;
#endif


namespace Jalranix.RrxUi
{
	public class RrxUiManagerBase : IDisposable
	{
		protected System.Windows.Forms.Form mpDialog;
		protected IntPtr mRevitWindowHandle;
		protected System.Windows.Forms.Form mpDialogProgress;
		protected bool mbUpdateProgressFromUIOnly;

		private const int MF_STRING = 0x00000000;
		private const int MF_SEPARATOR = 0x00000800;

		[DllImport("user32.dll")]
		private static extern int GetSystemMenu(int hWnd, int bRevert);

		[DllImport("user32.dll")]
		private static extern int GetMenuItemCount(int hMenu);

		[DllImport("user32.dll")]
		private static extern int GetMenuItemID(int hMenu, int nPos);

		[DllImport("user32.dll", EntryPoint = "AppendMenuW", CharSet = CharSet.Unicode)]
		private static extern int AppendMenu(int hMenu, int uFlags, int uIDNewItem, string lpNewItem);

		public RrxUiManagerBase()
		{
			this.mpDialog = null;
			this.mRevitWindowHandle = IntPtr.Zero;
			this.mpDialogProgress = null;
			this.mbUpdateProgressFromUIOnly = false;
		}

		private void releaseResources()
		{
		}

		public static RrxUiManagerBase instanceBase()
		{
			if (mpManager == null)
			{
				mpManager = new RrxUiManagerBase();
			}
			return mpManager;
		}

		public static void setInstanceBase(RrxUiManagerBase mgr)
		{
			if (mgr != null)
				mpManager = mgr;
		}

		public System.Windows.Forms.Form getCurrentDialog()
		{
			System.Windows.Forms.Form theDialog = mpDialogProgress;
			if (null == theDialog)
			{
				theDialog = mpDialog;
			}
			return theDialog;
		}

		public void setCurrentDialog(System.Windows.Forms.Form prgDlg)
		{
			mpDialog = prgDlg;
		}

		public RrxEnums.ResultStatus getExcelTemplates(string path, ref RrxUtils.RrxArray files)
		{
			if (path == null)
				return RrxEnums.ResultStatus.kInvalidInput;

			if (files == null)
				return RrxEnums.ResultStatus.kInvalidInput;

			RrxEnums.ResultStatus res = RrxEnums.ResultStatus.kOk;
			DirectoryInfo di = new DirectoryInfo(path);
			if (!di.Exists)
				return RrxEnums.ResultStatus.kFileNotFound;

			files.removeAll();

			// only template file for Excel v.12 or above support
			FileInfo[] rgFiles = di.GetFiles("*.xlt*");
			for (int i = 0; i < rgFiles.Length; i++)
			{
				FileInfo fi = rgFiles[i];
				if (fi != null)
				{
					if ((fi.Extension == ".xlt") || (fi.Extension == ".xltx"))
					{
						RrxFileInfo rrxfi = new RrxFileInfo(fi.Name, fi.FullName, fi.Extension);
						files.add(rrxfi);
					}
				}
			}

			// 2. set return status
			res = (files.size() > 0)
				? RrxEnums.ResultStatus.kOk : RrxEnums.ResultStatus.kFileNotFound;

			return res;
		}

		public IntPtr getRevitWindowHandle()
		{
			if (IntPtr.Zero == mRevitWindowHandle)
			{
				Process p = Process.GetCurrentProcess();
				if (p == null)
					return IntPtr.Zero;

				if (String.IsNullOrEmpty(p.MainWindowTitle))
				{
					Process _currentProcess = Process.GetCurrentProcess();
					if (_currentProcess == null)
						return IntPtr.Zero;

					_currentProcess.Refresh();
					if (String.IsNullOrEmpty(_currentProcess.MainWindowTitle))
					{
						mRevitWindowHandle = IntPtr.Zero;
					}
					else
					{
						IntPtr ptr = _currentProcess.MainWindowHandle;
						mRevitWindowHandle = ptr;
					}
				}
				else
				{
					IntPtr ptr = p.MainWindowHandle;
					mRevitWindowHandle = ptr;
				}
			}

			return mRevitWindowHandle;
		}

		public RrxUiWindowWrapper getRevitWindowWrapper()
		{
			return new RrxUiWindowWrapper(getRevitWindowHandle());
		}

		public ImageList GenerateImageList(Image image, Button btn)
		{
			if (image == null)
				return null;

			Bitmap source = new Bitmap(image);
			Bitmap resizedImage;
			int maxHeight = btn.Height <= 256 ? btn.Height : 256;
			int maxWidth = btn.Width <= 256 ? btn.Width : 256;
			double ratio;
			Graphics g;
			int height, width;

			// check
			if (source == null)
				return null;

			ImageList imgList = new ImageList();
			if (imgList == null)
				return null;

			// check if resizing is needed
			if ((source.Width > maxWidth) || (source.Height > maxHeight))
			{
				// compute destination size
				double theRatioA = (double)((double)(maxWidth / (double)source.Width));
				double theRatioB = (double)maxHeight / source.Height;

				if (theRatioA < theRatioB)
				{
					ratio = theRatioA;
				}
				else
				{
					ratio = theRatioB;
				}

				width = (int)(source.Width * ratio);
				height = (int)(source.Height * ratio);

				// resize the image
				resizedImage = new Bitmap(width, height);
				g = Graphics.FromImage(resizedImage);
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.DrawImage(source, 0, 0, width, height);

				// assign the resized image to the original variable
				image = resizedImage;
				source = resizedImage;
			}

			// final size
			Size sz = new Size(image.Width, image.Height);
			imgList.ImageSize = sz;

			// add the image; the image list copies it to its internal data
			imgList.Images.Add(image);

			// convert image transparency
			int idx = imgList.Images.Count - 1;
			Bitmap destinationBitmap = (Bitmap)imgList.Images[idx];

			for (int w = 0; w < destinationBitmap.Width; w++)
			{
				for (int h = 0; h < destinationBitmap.Height; h++)
				{
					Color c = source.GetPixel(w, h);
					destinationBitmap.SetPixel(w, h, c);
				}
			}
			imgList.Images[idx] = destinationBitmap;

			return imgList;
		}

		public void fixButtonImage(Button btn)
		{
			if (btn != null)
			{
				if (btn.Image != null)
				{
					btn.FlatStyle = FlatStyle.Standard;
				}
			}
		}

		// progress dialogs
		public virtual System.Windows.Forms.Form getCurrentProgressDialog()
		{
			return mpDialogProgress;
		}
		public virtual void setCurrentProgressDialog(System.Windows.Forms.Form prgDlg, bool bUIOnly)
		{
			mpDialogProgress = prgDlg;
			mbUpdateProgressFromUIOnly = bUIOnly;
		}

		// conversions
		public virtual RrxUtils.RrxArray convertFromComboListToArray(ComboBox.ObjectCollection items)
		{
			if (items == null)
				return null;

			RrxUtils.RrxArray rrxArray = new RrxUtils.RrxArray();
			for (int i = 0, max = items.Count; i < max; i++)
			{
				object o = items[i];
				if (o != null)
				{
					rrxArray.add(o as IComparable);
				}
			}
			return rrxArray;
		}


		public virtual RrxEnums.TaskDialogButtons showTaskDialog_InstructionContent(Form parentWnd, string sTitle,
																	   string sMainInstruction,
																	   string sContentText,
																	   RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_InstructionContentDetails(Form parentWnd, string sTitle,
																			 string sMainInstruction,
																			 string sContentText,
																			 string sDetailsText,
																			 RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_Error(Form parentWnd, string sTitle,
																	 string sMainInstruction,
																	 string sContentText)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_Instruction(Form parentWnd, string sTitle,
																   string sMainInstruction,
																   RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
																			   string sMainInstruction,
																			   string sContentText,
																			   RrxEnums.TaskDialogButtons defaultOption,
																			   string sOption1Text,
																			   string sOption1ContentText,
																			   string sOption2Text,
																			   string sOption2ContentText,
																			   string sOption3Text,
																			   string sOption3ContentText,
																			   string sOption4Text,
																			   string sOption4ContentText,
																			   RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_OptionsCommandLinks(Form parentWnd, string sTitle,
																			   string sMainInstruction,
																			   string sContentText,
																			   RrxEnums.TaskDialogButtons defaultOption,
																			   string sOption1Text,
																			   string sOption2Text,
																			   string sOption3Text,
																			   string sOption4Text,
																			   RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_Validate(Form parentWnd, string sTitle,
																		string sMainInstruction,
																		object rangeStart, object rangeEnd,
																		RrxEnums.ValidationRangeType rangeType,
																		RrxEnums.Units unit,
																		RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public virtual RrxEnums.TaskDialogButtons showTaskDialog_Validate(Form parentWnd, string sTitle,
																		string sMainInstruction,
																		RrxEnums.TaskDialogButtons dButtons)
		{
			// NYI - to be implemented in the managed derived classes
			return (RrxEnums.TaskDialogButtons)(-10);
		}

		public static RrxEnums.ResultStatus appendSystemMenuItem(int windowHandle, int menuItemID, string menuText, bool addSpacer)
		{
			RrxEnums.ResultStatus sts = RrxEnums.ResultStatus.kOk;

			int hMenu = GetSystemMenu(windowHandle, 0);
			for (int i = GetMenuItemCount(hMenu) - 1; i >= 0; i--)
			{
				if (GetMenuItemID(hMenu, i) == menuItemID)
				{
					return RrxEnums.ResultStatus.kAlreadyInList;
				}
			}

			if (addSpacer)
				AppendMenu(hMenu, MF_SEPARATOR, 0, null);
			AppendMenu(hMenu, MF_STRING, menuItemID, menuText);

			return sts;
		}

		// protected implementation
		// localization support
		public virtual string getCommonString(string strName)
		{
			// empty string
			return "";
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				releaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected static RrxUiManagerBase mpManager = null;
	}
}
