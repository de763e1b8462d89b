/*
 * Defines a graphic-system exception for collisions, with the usual constructors passing straight
 * to the base class.
 */
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    using System;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

    public class CollisionException : GraphicSystemException
    {
        public CollisionException()
        {
        }

        public CollisionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as the inner exception.
        /// </summary>
        public CollisionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
