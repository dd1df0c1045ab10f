using System.IO;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// The Excel output templates the building book offers.
	/// </summary>
	public partial class BrxUiManagerBase
	{
		/// <summary>
		/// Fills files with one BrxFileInfo per Excel template (*.xlt, *.xltx) in path; kFileNotFound
		/// when the folder is missing or holds none.
		/// </summary>
		public ResultStatus getExcelTemplates(string path, ref BrxArray files)
		{
			if (path == null)
				return ResultStatus.kInvalidInput;

			if (files == null)
				return ResultStatus.kInvalidInput;

			DirectoryInfo di = new DirectoryInfo(path);
			if (!di.Exists)
				return ResultStatus.kFileNotFound;

			files.removeAll();

			// only template file for Excel v.12 or above support
			FileInfo[] rgFiles = di.GetFiles("*.xlt*");
			for (int i = 0; i < rgFiles.Length; i++)
			{
				FileInfo fi = rgFiles[i];
				if (fi != null && ((fi.Extension == ".xlt") || (fi.Extension == ".xltx")))
					files.add(new BrxFileInfo(fi.Name, fi.FullName));
			}

			return (files.size() > 0) ? ResultStatus.kOk : ResultStatus.kFileNotFound;
		}
	}
}
