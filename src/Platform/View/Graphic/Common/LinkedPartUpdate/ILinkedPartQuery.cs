namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System.Collections.Generic;

    /// <summary>
    /// Reads which linked parts the files of a linked part folder embed.
    /// </summary>
    public interface ILinkedPartQuery
    {
        /// <summary>
        /// Full paths of every linked part in the folder, sorted.
        /// </summary>
        /// <returns>Linked part paths.</returns>
        string[] RetrieveAllLinkedParts();

        /// <summary>
        /// The linked parts embedded in a file, through the copies as they stand in it.
        /// </summary>
        /// <param name="lpFullPath">Full path of the linked part.</param>
        /// <returns>Tree of the linked part and its update info.</returns>
        Node RetrieveLinkedPartInfo(string lpFullPath);

        /// <summary>
        /// The linked parts embedded in a file, through the current files of the embedded linked parts.
        /// </summary>
        /// <param name="lpFullPath">Full path of the linked part.</param>
        /// <returns>Tree of the linked part and its update info.</returns>
        Node RetrieveNestedLinkedPartInfo(string lpFullPath);

        /// <summary>
        /// The linked parts embedded in a graphic file, with their update flags.
        /// </summary>
        /// <param name="edfFilePath">Full path of the graphic file.</param>
        /// <param name="topLpNames">Linked part names, in file order.</param>
        /// <param name="updateReqd">Update flags, in the same order.</param>
        void RetrieveTopLevelLinkedParts(string edfFilePath, out List<string> topLpNames, out List<bool> updateReqd);

        /// <summary>
        /// Drops every pending graphic update.
        /// </summary>
        void ClearCache();
    }
}
