using System;

namespace Jalranix.BrxUi
{
	/// <summary>
	/// A file offered in a list (an output template): the name shown and the file's path.
	/// </summary>
	public class BrxFileInfo : IComparable
	{
		private string msDisplayName;
		private string msPath;

		public BrxFileInfo(string displayName, string path)
		{
			msDisplayName = displayName;
			msPath = path;
		}

		public string DisplayName {
			get { return msDisplayName; }
			set { msDisplayName = value; }
		}

		public string Path {
			get { return msPath; }
			set { msPath = value; }
		}

		public override string ToString()
		{
			return msDisplayName ?? "";
		}

		// used for sorting: by display name
		public virtual int CompareTo(object obj)
		{
			BrxFileInfo tmp = obj as BrxFileInfo;
			if (tmp == null)
				return -2;	// type mismatch
			return String.Compare(msDisplayName, tmp.msDisplayName);
		}
	}
}
