using System;

namespace Jalranix.RrxUi
{
	public class RrxFileInfo : IComparable
	{
		private string msDisplayName;
		private string msPath;
		private string msExtension;

		public RrxFileInfo(string displayName, string path, string extension)
		{
			msDisplayName = displayName;
			msPath = path;
			msExtension = extension;
		}

		public RrxFileInfo()
		{
			msDisplayName = null;
			msPath = null;
			msExtension = null;
		}

		public string DisplayName {
			get {
				return msDisplayName;
			}
			set {
				msDisplayName = value;
			}
		}
		public string Path {
			get {
				return msPath;
			}
			set {
				msPath = value;
			}
		}
		public string Extension {
			get {
				return msExtension;
			}
			set {
				msExtension = value;
			}
		}


		public override string ToString()
		{
			// A null display name shows as an empty string in lists instead of throwing.
			if (msDisplayName == null)
			return "";
			else
			return msDisplayName.ToString();
		}

		// used for sorting
		public virtual int CompareTo(object obj)
		{	// check if the passed parameter is of the same type
			// Comparison is by exact type, so a subclass instance returns -2 and a null argument
			// throws before the check.
			if (obj.GetType() != typeof(RrxFileInfo))
			return -2;	// type mismatch

			// convert the object to a RrxFileInfo object
			RrxFileInfo tmp = obj as RrxFileInfo;

			if (tmp == null)
			return -2;

			// get the inner string data members
			string objDisplayName = tmp.msDisplayName;

			// Orders by display name only; a null name sorts before any non-null name.
			return String.Compare(msDisplayName, objDisplayName);
		}
	}
}
