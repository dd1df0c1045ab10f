namespace Jalranix.DrxUtils
{
    /// <summary>
    /// The Drx family's DrxUtilDb: where the add-in's files lie.
    /// </summary>
    public partial class DrxUtilDb
    {
        /// <summary>
        /// The add-in's own folder with a trailing backslash, so callers can append a file name
        /// directly.
        /// </summary>
        public static string getRevitExtendedApplicationPath()
        {
            string assembly = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (assembly == null) return null;
            return System.IO.Path.GetDirectoryName(assembly) + @"\";
        }
    }
}
