namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System;

    /// <summary>
    /// Handles the rewrite of a linked part file.
    /// </summary>
    /// <param name="e">The rewritten linked part.</param>
    public delegate void LinkedPartIconRefreshedEventHandler(LinkedPartIconRfrhEvtArgs e);

    /// <summary>
    /// EventArgs for LinkedPartIconRefreshed.
    /// </summary>
    public class LinkedPartIconRfrhEvtArgs : EventArgs
    {
        /// <summary>
        /// Linked part that was rewritten.
        /// </summary>
        Uri linkedPartUnderUpdate;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="linkedPartUnderUpdate">Linked part that was rewritten.</param>
        public LinkedPartIconRfrhEvtArgs(Uri linkedPartUnderUpdate)
        {
            this.linkedPartUnderUpdate = linkedPartUnderUpdate;
        }

        /// <summary>
        /// Linked part that was rewritten.
        /// </summary>
        public Uri LinkedPartUnderUpdate
        {
            get { return this.linkedPartUnderUpdate; }
        }
    }
}
