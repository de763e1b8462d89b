namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Writes the log of the linked part update to System.Diagnostics.Trace.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// The one logger.
        /// </summary>
        static readonly Logger instance = new Logger();

        /// <summary>
        /// The one logger.
        /// </summary>
        public static Logger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Writes a trace message.
        /// </summary>
        /// <param name="message">Message.</param>
        public void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        /// <summary>
        /// Writes an information message with the exception behind it.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="e">Exception.</param>
        public void Info(string message, System.Exception e)
        {
            System.Diagnostics.Trace.TraceInformation(message + " " + e);
        }

        /// <summary>
        /// Writes an error message with the exception behind it.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="e">Exception.</param>
        public void Error(string message, System.Exception e)
        {
            System.Diagnostics.Trace.TraceError(message + " " + e);
        }
    }
}
