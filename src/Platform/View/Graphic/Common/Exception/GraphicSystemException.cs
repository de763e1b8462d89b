namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception
{
    /// <summary>
    /// Base class of the exceptions of the graphic system.
    /// </summary>
    public class GraphicSystemException : System.Exception
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public GraphicSystemException()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public GraphicSystemException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Exception that caused this one.</param>
        public GraphicSystemException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion Constructor
    }
}
