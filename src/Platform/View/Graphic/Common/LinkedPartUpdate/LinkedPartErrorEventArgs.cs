namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    using System;

    /// <summary>
    /// Handles an error found while linked parts are updated.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="args">The error.</param>
    public delegate void LinkedPartErrHandler(object sender, LinkedPartErrorEventArgs args);

    /// <summary>
    /// EventArgs for linked part errors.
    /// </summary>
    public class LinkedPartErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Error message.
        /// </summary>
        string message;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public LinkedPartErrorEventArgs(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Error message.
        /// </summary>
        public string Message
        {
            get { return this.message; }
        }
    }
}
