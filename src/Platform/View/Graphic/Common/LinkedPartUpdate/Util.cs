namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System.IO;

    /// <summary>
    /// Linked part file helpers.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// How linked part files are searched: in the folder and its subfolders, the case of names ignored.
        /// </summary>
        internal static readonly EnumerationOptions SearchOptions = new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive };

        /// <summary>
        /// Finds the file of a linked part.
        /// </summary>
        /// <param name="folder">Linked part folder.</param>
        /// <param name="name">Linked part name.</param>
        /// <param name="path">Full path of the file; when none is found, the path it would have in the folder.</param>
        /// <returns>True if the file is found.</returns>
        public static bool Exists(string folder, string name, out string path)
        {
            string fullFolder = Path.GetFullPath(folder);
            string[] found = Directory.GetFiles(fullFolder, name + ".edf", SearchOptions);
            path = found.Length > 0 ? found[0] : Path.Combine(fullFolder, name + ".edf");
            return found.Length > 0;
        }
    }
}
