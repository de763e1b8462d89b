namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Creates the query and update objects of a linked part folder.
    /// </summary>
    public static class LinkedPartUpdateFactory
    {
        /// <summary>
        /// New query object of a linked part folder.
        /// </summary>
        /// <param name="lpFolderPath">Linked part folder.</param>
        /// <returns>Query object.</returns>
        public static ILinkedPartQuery GetLinkedPartQuery(string lpFolderPath)
        {
            return new LinkedPartLibrary(lpFolderPath);
        }

        /// <summary>
        /// New update object of a linked part folder.
        /// </summary>
        /// <param name="lpFolderPath">Linked part folder.</param>
        /// <returns>Update object.</returns>
        public static ILinkedPartUpdate GetLinkedPartUpdater(string lpFolderPath)
        {
            return new LinkedPartLibrary(lpFolderPath);
        }
    }
}
