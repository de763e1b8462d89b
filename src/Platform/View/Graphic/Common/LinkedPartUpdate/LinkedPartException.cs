namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// A linked part or graphic file that cannot be found or read.
    /// </summary>
    public class LinkedPartException : System.Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Exception that caused this one.</param>
        public LinkedPartException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
