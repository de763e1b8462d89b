namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;

    /// <summary>
    /// EventArgs for LinkedPartSearching.
    /// </summary>
    public class LinkedPartSearchingEventArgs : EventArgs
    {
        #region Member variables

        /// <summary>
        /// Linked part path.
        /// </summary>
        string linkedPartPath;

        #endregion Member variables

        #region Public Constructor

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="linkedPartPath">Linked part path.</param>
        public LinkedPartSearchingEventArgs(string linkedPartPath)
        {
            // Holds the string SearchLinkedPart received from the search list, stored as given,
            // null included.
            this.linkedPartPath = linkedPartPath;
        }

        #endregion Public Constructor

        #region Accessor

        /// <summary>
        /// Linked part path.
        /// </summary>
        public string LinkedPartPath
        {
            get { return this.linkedPartPath; }
        }

        #endregion Accessor
    }
}
