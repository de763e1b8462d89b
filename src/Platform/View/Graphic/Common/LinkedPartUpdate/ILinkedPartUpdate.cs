namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Rewrites the out-of-date linked part copies in the files of a linked part folder.
    /// </summary>
    public interface ILinkedPartUpdate
    {
        /// <summary>
        /// Fired when a linked part file is rewritten.
        /// </summary>
        event LinkedPartIconRefreshedEventHandler LinkedPartIconRefreshed;

        /// <summary>
        /// Fired when an embedded linked part has no file.
        /// </summary>
        event LinkedPartErrHandler OnUpdateError;

        /// <summary>
        /// Refreshes the out-of-date copies in a linked part file and saves it if anything changed.
        /// </summary>
        /// <param name="lpName">Linked part name.</param>
        void UpdateLinkedPart(string lpName);

        /// <summary>
        /// Refreshes the out-of-date copies in a graphic file, held as a pending update.
        /// </summary>
        /// <param name="edfFilePath">Full path of the graphic file.</param>
        void UpdateEDFFile(string edfFilePath);

        /// <summary>
        /// Writes (commit) or drops (rollback) the pending update of a graphic file.
        /// </summary>
        /// <param name="edfFullName">Full path of the graphic file.</param>
        /// <param name="commit">True to write the pending update.</param>
        /// <returns>False if no update of that file is pending.</returns>
        bool CommitEdfUpdate(string edfFullName, bool commit);

        /// <summary>
        /// Drops every pending graphic update.
        /// </summary>
        void ClearCache();
    }
}
