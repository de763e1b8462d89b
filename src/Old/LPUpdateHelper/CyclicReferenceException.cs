/*
 * Thrown when the linked parts managers' cycle check finds a linked part already on the current
 * branch.
 */
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

    public class CyclicReferenceException : GraphicSystemException
    {
        public CyclicReferenceException(string message)
            : base(message)
        {
        }
    }
}
